/*
 * Plugs an external program into the launcher as a menu tool. registerTool stores the launcher and
 * adds one menu entry. For that entry, handle reads the app folder, COM port and locale from the
 * launcher's data, builds a LegacyProgramStarter, asks for the program's window to be placed near
 * the main window, and starts it on a background thread. The placeholder frame serves as the
 * tool's window, and when the program exits, fireFinishEvent raises Finished and removes that
 * frame.
 */
using Launcher.Tool;
using System;
using System.IO;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace Legacy
{
    public class LegacyInterface : ToolInterface, ToolResultInterface
    {
        public event System.EventHandler Finished;

        public LauncherToolInterface launcher = null;
        public DummyFrame dummyFrame = new DummyFrame();
        /// <summary>
        /// Set by each constructor call, so it holds the most recently created instance.
        /// </summary>
        public static LegacyInterface instance;

        public string menutext = "";

        public LegacyInterface()
        {
            instance = this;
        }

        public void registerTool(LauncherToolInterface launcher)
        {
            this.launcher = launcher;

            // The launcher data must contain "locale"; the menu text comes out the same whichever
            // locale it holds.
            string locale = launcher.getData()["locale"];
            menutext = "ROYALpro Manager";
            if (locale == "english")
            { menutext = "ROYALpro Manager"; }
            if (locale == "french")
            { menutext = "ROYALpro Manager"; }

            launcher.addToolMenuItem("legacy_royalpro", menutext);
        }

        public ToolResultInterface handle(string menuitem)
        {
            if (menuitem == "legacy_royalpro")
            {
                try
                {
                    string executableName = "PRODM2.exe";
                    string windowname = "ROYALpro DataManager";
                    // For example, an app_dir of C:\App gives C:\App\legacy\royalpro, which
                    // becomes the folder the program is started in.
                    string executablePath = System.IO.Path.Combine(launcher.getData()["app_dir"], "legacy\\royalpro");

                    // A port that is no number throws; the catch below then swallows it, handle
                    // returns null, and nothing is started.
                    int comPortNumber = LegacyProgramStarter.getComPortNumber(launcher.getData());
                    string languageString = LegacyProgramStarter.getLanguageFile(launcher.getData()["locale"]);

                    LegacyProgramStarter program = new LegacyProgramStarter(executableName, executablePath, comPortNumber, languageString);
                    program.exitEvent += new EventHandler<LegacyProgramStarter.LegacyProgramStarterEventArgs>(onLegacyProgramExit);

                    // set window position on screen
                    Point p = launcher.getMainWindow().PointToScreen(new Point(150, 120));
                    HwndSource source = (HwndSource)PresentationSource.FromVisual(launcher.getMainWindow());
                    // The point 150,120 in main window units, converted to screen pixels, is where
                    // the worker moves the program's window; the main window handle is stored
                    // alongside it.
                    program.setMainWindowMove(windowname, (int)p.X, (int)p.Y, source.Handle);

                    // Must follow setMainWindowMove, because the worker thread started here reads
                    // the window name and position once the process runs.
                    program.start();

                    // return value to indicate that this was a tool program, i.e. signal to parent window that we display something
                    return this;
                }
                catch
                {
                    // exception
                }
            }

            // return null to indicate that this command is not for us
            return null;
        }


        /// <summary>
        /// Runs on the starter's worker thread, both after a normal exit and when the executable
        /// could not be started.
        /// </summary>
        void onLegacyProgramExit(object sender, LegacyProgramStarter.LegacyProgramStarterEventArgs args)
        {
            fireFinishEvent();
        }


        public System.Windows.Controls.UserControl getWindow()
        {
            return dummyFrame;
        }


        public string getName()
        {
            return menutext;
        }


        /// <summary>
        /// Listeners run before the frame is closed; the frame's removal itself is queued onto its
        /// dispatcher.
        /// </summary>
        public void fireFinishEvent()
        {
            if (Finished != null)
            {
                Finished(this, System.EventArgs.Empty);
            }

            if (dummyFrame != null)
            {
                dummyFrame.Close();
            }
        }

    }
}
