using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
	
namespace WelsaRio.news
{
	/// <summary>
	/// Interaction logic for NewsPage.xaml
	/// </summary>
	public partial class NewsPage : UserControl
	{
        /// <summary>
        /// Raised only after Close has removed the page from a parent Grid.
        /// </summary>
        public event EventHandler Finished;

        private StackPanel list;
        long lastRead;
        

		public NewsPage(ResourceDictionary dict, string locale)
		{
			this.InitializeComponent();
            
            // Merging lets resource lookups in this page find entries from dict.
            this.Resources.MergedDictionaries.Add(dict);

            list = new StackPanel();
            list.Margin = new Thickness(20, 20, 20, 20);
            scrollview.Content = list;
            
            String appfolder = Path.GetFullPath(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
            
            // A line starting with "_ENTRY_:" opens an entry, and its rest is the header. The
            // following lines form the body. The file must start with a marker, or leading text is
            // flushed with an empty header and addNews throws.
            string dir = Path.Combine(appfolder, "news_"+locale+".txt");
            if (File.Exists(dir)) {
                FileStream fileStream = new FileStream(dir, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fileStream, Encoding.UTF8);

                OnlineUpdate.onlineupdate.NewsManager nMgr = new OnlineUpdate.onlineupdate.NewsManager(appfolder);
                lastRead = nMgr.getLastRead();

                string title_time = "";
                string title = "";
                
                string line = "";
                long highestRead=0;
                while ((line = sr.ReadLine()) != null){
                    if (line.StartsWith("_ENTRY_:")) {
                        // An entry is emitted only when its body is non-empty. An entry without
                        // body lines is dropped and does not count toward highestRead.
                        if (title != "") { //out put last entry
                            long isRead = addNews(title_time, title);
                            if (isRead > highestRead) highestRead = isRead;
                        }
                        title_time = line.Substring("_ENTRY_:".Length);
                        title = "";
                    }
                    else {
                        title += line + "\n";
                    }
                }
                if (title != "") {  //out put last entry
                    long isRead = addNews(title_time, title);
                    if (isRead > highestRead) highestRead = isRead;
                }
                sr.Close();
                fileStream.Close();
                
                // Stores the newest shown stamp, so the next start shows these entries as read.
                nMgr.setLastRead(highestRead);
            }
		}
        
        /// <summary>
        /// Header layout is "YYYYMMDDhhmm", one separator character, then the title. It is shown as
        /// "DD.MM.YYYY". A header shorter than 13 characters or a non-numeric stamp throws.
        /// </summary>
        long addNews(string title, string text) {
            string time = title.Substring(0,12);
            string nicetime = title.Substring(6,2)+"."+title.Substring(4,2)+"."+title.Substring(0,4);
            string ntitle = title.Substring(13);
                
            NewsItem item = new NewsItem();
            item.date.Content = nicetime;
            item.title.Content = ntitle;
            
            item.content.Text = text.Trim();
            // Entries newer than the stored stamp get the orange header, and the rest get grey.
            if (Convert.ToInt64(time)>lastRead) {
                item.header.Background = new LinearGradientBrush( new GradientStopCollection (new GradientStop[] {
                                            new GradientStop(Color.FromRgb(0xf5, 0xc8, 0x82), 0.0f),
                                            new GradientStop(Color.FromRgb(0xFC, 0xFC, 0xFC), 1.0f)
                        }), 0.0);
            }
            else {            
                item.header.Background = new LinearGradientBrush( new GradientStopCollection (new GradientStop[] {
                                            new GradientStop(Color.FromRgb(0xF0, 0xF0, 0xF0), 0.0f),
                                            new GradientStop(Color.FromRgb(0xFC, 0xFC, 0xFC), 1.0f)
                        }), 0.0);
            }
            list.Children.Add(item);
            return Convert.ToInt64(time);
        }

        public void Close() {
            // The removal is deferred through the dispatcher so the page leaves the tree after its
            // own mouse event has finished. If the parent is not a Grid, nothing happens and
            // Finished is not raised.
            this.Dispatcher.BeginInvoke(new Action(() => {
							if (this.Parent is Grid) {
								((Grid)this.Parent).Children.Remove(this);
                                if (Finished != null) {
                                    Finished(this, new EventArgs());
                                }
							}
            }));
        }
        
        void OnCloseMouseUp(object sender, MouseButtonEventArgs e) {
            Close();
        }
	}
}
