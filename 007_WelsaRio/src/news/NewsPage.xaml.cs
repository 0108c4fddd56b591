/*
 * Shows the entries of a per-locale news file as a list of NewsItem controls and tracks which ones
 * are unread. The constructor splits the file into entries at marker lines, passes each header and
 * body to addNews, and keeps the highest stamp that addNews returns. That stamp is saved through
 * NewsManager, so entries shown now count as read next time. Close detaches the page from its Grid
 * parent and raises Finished.
 */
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
        /// Raised after Close has removed the page from a Grid parent; not raised otherwise.
        /// </summary>
        public event EventHandler Finished;

        private StackPanel list;
        /// <summary>
        /// Stamp stored by the previous visit; entries with a larger stamp get the unread header
        /// colour. Stays 0 when the news file is missing.
        /// </summary>
        long lastRead;
        

		public NewsPage(ResourceDictionary dict, string locale)
		{
			this.InitializeComponent();
            
            this.Resources.MergedDictionaries.Add(dict);

            list = new StackPanel();
            list.Margin = new Thickness(20, 20, 20, 20);
            scrollview.Content = list;
            
            String appfolder = Path.GetFullPath(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
            
            // The locale is inserted verbatim, e.g. locale "en" reads news_en.txt; without that
            // file the page stays empty and nothing is stored.
            string newsFile = Path.Combine(appfolder, "news_"+locale+".txt");
            if (File.Exists(newsFile)) {
                FileStream fileStream = new FileStream(newsFile, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fileStream, Encoding.UTF8);

                OnlineUpdate.onlineupdate.NewsManager nMgr = new OnlineUpdate.onlineupdate.NewsManager(appfolder);
                // Read before any entry is added, since addNews compares against it.
                lastRead = nMgr.getLastRead();

                string header = "";
                string body = "";
                
                string line = "";
                long highestRead=0;
                // Lines accumulate into body until the next marker; a marker with no following
                // lines leaves body empty, and that entry is skipped.
                while ((line = sr.ReadLine()) != null){
                    if (line.StartsWith("_ENTRY_:")) {
                        if (body != "") { //out put last entry
                            long stamp = addNews(header, body);
                            if (stamp > highestRead) highestRead = stamp;
                        }
                        header = line.Substring("_ENTRY_:".Length);
                        body = "";
                    }
                    else {
                        body += line + "\n";
                    }
                }
                if (body != "") {  //out put last entry
                    long stamp = addNews(header, body);
                    if (stamp > highestRead) highestRead = stamp;
                }
                sr.Close();
                fileStream.Close();
                
                nMgr.setLastRead(highestRead);
            }
		}
        
        /// <summary>
        /// Header layout: twelve digits, one skipped character, then the title. E.g. "123456789012
        /// Hello" gives time 123456789012, date label "78.56.1234" and title "Hello". Shorter
        /// headers throw ArgumentOutOfRangeException, and non-digit stamps throw FormatException.
        /// </summary>
        long addNews(string header, string text) {
            string time = header.Substring(0,12);
            string nicetime = header.Substring(6,2)+"."+header.Substring(4,2)+"."+header.Substring(0,4);
            string title = header.Substring(13);
                
            NewsItem item = new NewsItem();
            item.date.Content = nicetime;
            item.title.Content = title;
            
            item.content.Text = text.Trim();
            // Strictly greater, so an entry equal to the stored stamp counts as read.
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
            // Queued on the UI thread, so Close can be called from any thread and its work runs
            // later, not inside the call.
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
