/*
 * Runs the updater's three-page flow by swapping page.Content from WelcomeDialog to ProgressDialog
 * to FinishedDialog. Either welcome button calls start, with null for the online feed or with a
 * chosen zip path. start shows the progress page and runs update on a background thread. That
 * thread asks UpdateManager whether a new installer is required; if not, it installs each outdated
 * component and then the news, reporting through the progress dialog and reading texts back from
 * the UI thread. The outcome becomes a resource key, which the UI thread resolves for the finished
 * page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using OnlineUpdate;
using OnlineUpdate.onlineupdate;
using OnlineUpdater.util;

namespace OnlineUpdater
{
    /// <summary>
    /// Shows WelcomeDialog, then ProgressDialog while a worker thread installs every component
    /// that is not current (from the feed, or from a local package) and the newer news, then
    /// FinishedDialog with the result.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly UpdateManager updateManager;
        private readonly WelcomeDialog welcome = new WelcomeDialog();
        private readonly ProgressDialog progress = new ProgressDialog();
        private readonly FinishedDialog finished = new FinishedDialog();

        public MainWindow()
        {
            InitializeComponent();
            // The launcher's language (its registry value, else from the system's UI language).
            string culture = CultureInfo.InstalledUICulture.Name;
            // German and French system UI cultures pick their own dictionaries, and any other
            // culture falls back to english; e.g. "de-CH" gives "deutsch".
            object locale = culture.StartsWith("de") ? "deutsch" : culture.StartsWith("fr") ? "french" : "english";
            // A stored Locale value overrides the system choice. If the key is absent, OpenSubKey
            // returns null, the call throws, and the catch keeps the system choice.
            try { locale = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Pribevo\Launcher").GetValue("Locale", locale); }
            catch (Exception) { }
            // The locale name selects the XAML string dictionary, which the dynamic references
            // below and FindResource in text() then read their strings from.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/OnlineUpdater;component/src/res/lang/" + locale + ".xaml") });
            updateManager = new UpdateManager(Path.GetFullPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)));

            welcome.messageText.SetResourceReference(TextBlock.TextProperty, "WELCOME_TEXT");
            welcome.btnSearchUpdate.SetResourceReference(ContentControl.ContentProperty, "BUTTON_SEARCH");
            welcome.btnManual.SetResourceReference(ContentControl.ContentProperty, "BUTTON_MANUAL");
            progress.lblUpdateText.SetResourceReference(ContentControl.ContentProperty, "LABEL_UPDATE_COUNT");
            finished.btnExit.SetResourceReference(ContentControl.ContentProperty, "BUTTON_EXIT");
            finished.btnDownloadSoftware.SetResourceReference(ContentControl.ContentProperty, "LINK_INSTALLER");
            // System icons are GDI handles, so they are converted to WPF bitmaps for the Image
            // sources.
            finished.infoIcon.Source = icon(System.Drawing.SystemIcons.Information);
            finished.errorIcon.Source = icon(System.Drawing.SystemIcons.Error);
            finished.icoDownloadSoftware.Source = icon(System.Drawing.SystemIcons.Shield);

            welcome.Clicked = (sender, e) => start(null);
            welcome.ClickedManual = OnManual;
            finished.Clicked = (sender, e) => Close();
            page.Content = welcome;
        }

        private static ImageSource icon(System.Drawing.Icon systemIcon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private void OnManual(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Update package (*.zip)|*.zip";
            if (dlg.ShowDialog(this) == true) start(dlg.FileName);
        }

        /// <summary>package: a local package (zip laid out like the feed), null for the feed.</summary>
        private void start(string package)
        {
            page.Content = progress;
            // Installing runs off the UI thread so the progress page can repaint. Background
            // status lets the process end when the window closes, even while the thread is still
            // running.
            Thread worker = new Thread(() => update(package));
            worker.IsBackground = true;
            worker.Start();
        }

        private string text(string key)
        {
            // FindResource must run on the UI thread, so Invoke blocks the worker until the lookup
            // returns. The cast expects each key to name a string resource.
            return (string)Dispatcher.Invoke(() => FindResource(key));
        }

        /// <summary>Runs on the worker thread; the dialogs marshal their updates to the UI thread.</summary>
        private void update(string package)
        {
            string result;
            bool error = false, installerNeeded = false;
            try
            {
                progress.setProgress(1, 0);
                progress.setDownloadProgress(1, 0);
                progress.setAction(text("ACTION_CHECK"));
                // The package must be registered before the checks below, so that they read its
                // contents instead of the feed.
                if (package != null) updateManager.useLocalPackage(package);
                installerNeeded = updateManager.newInstallerNeeded();
                if (installerNeeded)
                {
                    // A required installer stops the run before anything is installed; the
                    // finished page then shows the download link.
                    result = "RESULT_INSTALLER";
                }
                else
                {
                    List<UpdateManager.Component> outdated = updateManager.getComponentList().FindAll(c => !c.isCurrent);
                    NewsManager news = updateManager.getNewsManager();
                    bool newNews = news.updateAvailable();
                    // News counts as one more step. E.g. three outdated components plus new news
                    // give total 4, so the components report 0..2 of 4 and the news 3 of 4.
                    int total = outdated.Count + (newNews ? 1 : 0);
                    progress.setUpdateCount(total);
                    progress.setAction(text("ACTION_INSTALL"));
                    for (int i = 0; i < outdated.Count; i++)
                    {
                        progress.setProgress(total, i);
                        progress.setDownloadModule(outdated[i].name);
                        updateManager.install(outdated[i], (size, position) => progress.setDownloadProgress((int)size, (int)position));
                    }
                    if (newNews)
                    {
                        progress.setProgress(total, outdated.Count);
                        progress.setDownloadModule(text("MODULE_NEWS"));
                        news.install();
                    }
                    // Forces the overall bar to full; with total 0 the loop never ran, so this is
                    // the only progress step.
                    progress.setProgress(1, 1);
                    progress.setAction("");
                    // No outdated components and no news mean everything was already current.
                    result = total == 0 ? "RESULT_CURRENT" : "RESULT_DONE";
                }
            }
            catch (Exception e)
            {
                // Any failure in the check or in an install is logged, and the page then shows the
                // error result with its icon.
                ErrorLogger.write(e, "update");
                result = "RESULT_ERROR";
                error = true;
            }

            // Queued on the UI thread. There, text() calls Dispatcher.Invoke from the dispatcher's
            // own thread, which runs the lookup directly.
            Dispatcher.BeginInvoke(() =>
            {
                finished.setText(text(result));
                finished.showError(error);
                if (installerNeeded) finished.showDownloadLink();
                page.Content = finished;
            });
        }
    }
}
