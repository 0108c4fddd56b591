/*
 * A progress view for the update. It has an overall bar, a download bar, an action label, a
 * download module label and an update counter. Each setter queues its change on the dispatcher at
 * Background priority, so worker threads can report progress. The changes are applied later, in
 * the order they were queued.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace OnlineUpdater
{
    public partial class ProgressDialog : UserControl
    {
        public ProgressDialog()
        {
            this.InitializeComponent();
            this.lblAction.Content = "";
            // The counter and its text stay collapsed until setUpdateCount is first called.
            this.lblUpdateCount.Visibility = Visibility.Collapsed;
            this.lblUpdateText.Visibility = Visibility.Collapsed;
        }

        public void setProgress(int size, int position)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // Maximum is set before Value in the same queued step, so the bar never shows a
                // new position against an old range.
                this.pbProgress.Maximum = size;
                this.pbProgress.Value = position;
            }));
        }

        public void setDownloadProgress(int size, int position)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                this.pbProgressDownload.Maximum = size;
                this.pbProgressDownload.Value = position;
            }));
        }

        public void setDownloadModule(string act)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // FindResource throws if the key LABEL_PROGRESS_DOWNLOAD can't be found. The
                // module name follows the resource text after two spaces.
                this.lblDownload.Content = (String)this.FindResource("LABEL_PROGRESS_DOWNLOAD") + "  " + act;
            }));
        }
        
        public void setAction(string act)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                this.lblAction.Content = act;
            }));
        }
        
        public void setUpdateCount(Int64 count)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                this.lblUpdateCount.Visibility = Visibility.Visible;
                this.lblUpdateText.Visibility = Visibility.Visible;
                
                this.lblUpdateCount.Content = count;
            }));
        }
    }
}
