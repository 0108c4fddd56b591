/*
 * Starts the application as a single instance, picks a fullscreen or normal main window from a
 * per-user registry value, and runs it as a modal dialog until it closes. A named mutex created
 * with initial ownership guards the single instance: a second launch brings the first one's window
 * forward by its caption and exits. A class handler on every Window turns a Print Screen key
 * release into a PNG of the main window. The PNG is saved in a Screenshots folder under the user's
 * documents, with a number added when the name is taken. Unhandled exceptions go to the error
 * logger.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using WelsaRio.communication;
using WelsaRio.util;

namespace WelsaRio
{
    internal class Program
    {
        private static Window mainwindow = null;


        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionEvent;

            bool isnew;
            // isnew is false when another process already created this mutex name, meaning an
            // instance is running.
            Mutex mutex = new Mutex(true, "WelsaRio", out isnew);

            if (!isnew)
            {
                // Lookup relies on the main window title being exactly "WelsaRio".
                UITool.SetForegroundWindow(UITool.FindWindowByCaption(IntPtr.Zero, "WelsaRio"));
                mutex.Close();
                return;
            }

            COMPortInfo.Cache = true;
            // Registered on the Window class, so the key release is seen in any window of the
            // process, dialogs included.
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyUpEvent, new KeyEventHandler(OnWindowKeyUp));

            RegistryKey regkey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Pribevo\Launcher");
            string fullscr = regkey.GetValue("Fullscreen", "false").ToString();
            // Only the exact string true selects fullscreen; a missing value reads as false.
            if (fullscr == "true")
            {
                mainwindow = new FullscreenWindow();
                // ShowDialog blocks until the window closes, so the mutex below is held for the
                // whole session.
                mainwindow.ShowDialog();
            }
            else
            {
                mainwindow = new MainWindow();
                mainwindow.ShowDialog();
            }

            mutex.Close();
        }

        private static void UnhandledExceptionEvent(object sender, UnhandledExceptionEventArgs args)
        {
            ErrorLogger.write((Exception)args.ExceptionObject, "");
        }

        private static void OnWindowKeyUp(object source, KeyEventArgs e)
        {
            if (e.Key == Key.Snapshot) // print
            {
                if (mainwindow != null)
                {
                    try
                    {
                        // Rendered at 96 dpi from Width and Height cast to int, so the bitmap uses
                        // the window's device independent size.
                        RenderTargetBitmap bmp = new RenderTargetBitmap((int)mainwindow.Width, (int)mainwindow.Height, 96, 96, PixelFormats.Pbgra32);
                        bmp.Render(mainwindow);
                        PngBitmapEncoder png = new PngBitmapEncoder();
                        png.Frames.Add(BitmapFrame.Create(bmp));

                        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "WelsaRio\\Screenshots");
                        Directory.CreateDirectory(path);
                        using (var stream = File.Create(getNextAvailableFilename(Path.Combine(path, "Screenshot.png"))))
                        {
                            png.Save(stream);
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Returns the name unchanged when free, otherwise tries suffixes 1, 2, 3 and on: with
        /// Screenshot.png and Screenshot1.png taken it returns Screenshot2.png.
        /// </summary>
        private static string getNextAvailableFilename(string filename)
        {
            if (!File.Exists(filename))
                return filename;

            string numFileName;
            int num = 0;
            do
            {
                num++;
                numFileName = createNumberedFilename(filename, num);
            }
            while (File.Exists(numFileName));

            return numFileName;
        }

        private static string createNumberedFilename(string filename, int number)
        {
            string dir = Path.GetDirectoryName(filename);
            string name = Path.GetFileNameWithoutExtension(filename);
            string ext = Path.GetExtension(filename);
            // The number goes between base name and extension, so dir\Screenshot.png with 3
            // becomes dir\Screenshot3.png.
            return string.Format("{0}\\{1}{2}{3}", dir, name, number, ext);
        }
    }
}
