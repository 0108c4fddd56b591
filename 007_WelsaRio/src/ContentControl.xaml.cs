/*
 * Hosts the launcher's main screen: it fills launcherData from a per-user registry key, the system
 * culture and the program folder, merges the language dictionary, loads device and tool plugins,
 * manuals and the legacy program mapping, and starts a background device search on the selected
 * serial port. Search events arrive on the finder's thread and are passed to the dispatcher. There
 * a found device is offered to each device plugin in turn and otherwise to a mapped legacy
 * program, and a plugin or tool page is placed over contentGrid inside windowGrid. The finishing
 * handlers restart the search and restore the buttons. Plugins call back through the launcher
 * interfaces to share data, add menu entries and block closing. init must run once, right after
 * construction, because almost every handler reads launcherData, dict or parentWindow.
 */
using Launcher;
using Launcher.Device;
using Launcher.Tool;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using WelsaRio.communication;
using WelsaRio.component;
using WelsaRio.util;
using WelsaRio.mdi;
using OnlineUpdate;
using OnlineUpdate.onlineupdate;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using WelsaRio.news;
using System.Threading;

namespace WelsaRio
{
	public partial class ContentControl : UserControl,LauncherInterface, LauncherToolInterface
	{
		/// <summary>
		/// The one toast that shows the connection state; showComState closes it before it creates
		/// another.
		/// </summary>
		private MessageToast comportStateHint;
		/// <summary>
		/// Last state accepted by showComState. It starts at 0, which is STATE_HIDDEN, so asking
		/// for the state already shown does nothing.
		/// </summary>
		private int comportState;
		/// <summary>
		/// Connection states for showComState; each state other than hidden has its own resource
		/// text.
		/// </summary>
		public const int STATE_HIDDEN = 0;
		public const int STATE_NOINTERFACE = 1;
		public const int STATE_INTERFACEBUSY = 2;
		public const int STATE_NO_DEVICE = 3;
		
		/// <summary>
		/// While no port name is available it ticks once a second to rerun
		/// OnComportSelectionChanged. Its Tag marks that the Tick handler is already attached. Once
		/// a port search starts, changeComport stops the timer and sets it to null, and after that
		/// the retry is not armed again.
		/// </summary>
		public DispatcherTimer InterfaceRecheckTimer=new DispatcherTimer();
		
		/// <summary>
		/// Per-user key that holds Locale, DisplayScale, Comport, UpdateInterval and Fullscreen;
		/// CreateSubKey opens the key or creates it when missing.
		/// </summary>
		private RegistryKey regkey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Pribevo\\Launcher");
		/// <summary>
		/// Counts NO_DEVICE events since a found device could not be started. onSearchEvent ignores
		/// DEVICE_FOUND while it is below 3. It starts at 3 so that the first found device is
		/// handled at once; after a failed start it is 0, and three NO_DEVICE events bring it back
		/// to 3.
		/// </summary>
		private int noDeviceFound=3;
		/// <summary>
		/// Set when a found device got no handler, so that the TASK_END of the stopped search
		/// starts it again.
		/// </summary>
		private bool restartSearch=false;
		
		/// <summary>
		/// Set by plugins through preventClose and queryClose, checked in OnClosing and cleared by
		/// allowClose.
		/// </summary>
		private string noCloseHint;
		private string noCloseQuestion;
		
		private UserControl currentWSF;
		private MDIWindow currentMDI;
		private Window parentWindow;
		private SettingsWindow settingsWindow;
		private MainMenu menu;
		/// <summary>
		/// Left-button presses on the menu button since the last reset; the menu opens only when
		/// the count is exactly 1 at release.
		/// </summary>
		private int menuCount;
		/// <summary>
		/// Key/text pairs added by plugins. They are listed above the built-in entries only while a
		/// device handler asks for them or a tool runs, and they are cleared when a handler
		/// finishes.
		/// </summary>
		private List<KeyValuePair<string,string>> mainMenuItems=new List<KeyValuePair<string, string>>();
		/// <summary>
		/// Raised for every main menu selection, built-in keys included. OnPluginHandlerFinished
		/// sets it to null, which drops every subscriber.
		/// </summary>
		public event EventHandler<MenuEventArgs> MainMenuSelection;
		private MainMenu tools;
		private int toolsCount;
		private List<KeyValuePair<string, string>> toolMenuItems = new List<KeyValuePair<string,string>>();
		private MainMenu manuals;
		private int manualsCount;
		private DeviceFinder finder;
		/// <summary>
		/// searchState and searchCount drive the alternating device icon during NO_DEVICE events.
		/// </summary>
		private int searchState;
		private int searchCount;
		private bool fullscreen;
		/// <summary>
		/// Result from the plugin that took the current device, or null. It decides whether plugin
		/// menu items show and whether a failed start restarts the search.
		/// </summary>
		private HandlerResultInterface deviceHandler;
		/// <summary>
		/// Shared store handed to plugins through getData. Keys set here are user_data_dir,
		/// app_dir, locale, scale, touch_input and com_port, plus any key a plugin adds with
		/// setData.
		/// </summary>
		private Dictionary<string,string> launcherData=new Dictionary<string,string>();
		/// <summary>
		/// True while a device plugin page, a legacy program or a tool page is active. It
		/// suppresses the connection toasts and the settings and update menu entries.
		/// </summary>
		private bool app_running;
		/// <summary>
		/// True only while a tool page or the news page runs, which also lets plugin menu items
		/// show.
		/// </summary>
		private bool plugin_running;
		/// <summary>
		/// Last started legacy program, kept so activation can raise its window and closing can
		/// stop it.
		/// </summary>
		private LegacyProgramStarter legacy;
		private LegacyProgramHelper legacyHelper;
		private SoftKeyboard softKeyboard=new SoftKeyboard();
		private ICollection<Launcher.Device.HandlerInterface> plugins;
		private ICollection<Launcher.Tool.ToolInterface> toolplugins;
		private ResourceDictionary dict;

		/// <summary>
		/// Only builds the XAML tree; init must follow before the control is used.
		/// </summary>
		public ContentControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The order of steps matters: the language dictionary must be merged before any
		/// FindResource call, and that includes the first OnComportSelectionChanged. init may run
		/// only once, because a second call would hit existing keys in launcherData.Add, which
		/// throws.
		/// </summary>
		public void init(Window parent,bool fullscreen)
		{
			this.fullscreen=fullscreen;
			parentWindow=parent;
			#region [ register window handler ]
			parent.Activated+=OnMainWindowActivated;
			parent.Closed+=OnMainWindowClosed;
			#endregion

			#region [ set dicrectories and window scaling ]
			// Per-user data lives in a "WelsaRio" folder under the user's documents;
			// CreateDirectory does nothing if the folder already exists.
			string userdir=Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),"WelsaRio\\");
			Directory.CreateDirectory(userdir);
			// Plugins, manuals, legacy programs and news are all looked up relative to the folder
			// of the running assembly.
			string appdir=Path.GetFullPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
			launcherData.Add("user_data_dir",userdir);
			launcherData.Add("app_dir",appdir);
			// Locale falls back to getDefaultLanguage when the registry has no value, and it names
			// the dictionary file res\lang\<locale>.xaml loaded below.
			launcherData.Add("locale",regkey.GetValue("Locale",getDefaultLanguage()).ToString());
			launcherData.Add("scale",regkey.GetValue("DisplayScale","100").ToString());
			
			// Scale is stored as a percentage, so "125" gives 1.25. Tag receives the factor only
			// when the scale is not 100, and OnMainWindowSizeChanged uses a non-null Tag as its
			// signal to scale.
			double wndScale=Convert.ToInt16(launcherData["scale"])/100.0;
			MessageToast.Scale=wndScale;
			MainMenu.Scale=wndScale;
			if(launcherData["scale"]!="100")
			{
				Tag=wndScale;
			}
			#endregion

			#region [ window event handler ]
			getMainWindow().SizeChanged+=OnMainWindowSizeChanged;
			getMainWindow().Closing+=OnClosing;
			#endregion

			#region [ setup on screen keyboard ]
			// The touch keyboard is used only in fullscreen on touch hardware. Passing true also
			// delivers focus events that are already marked handled.
			if(fullscreen && SoftKeyboard.HasTouchInput())
			{
				getMainWindow().AddHandler(GotKeyboardFocusEvent,new RoutedEventHandler(OnElementGotKeyboardFocus),true);
				launcherData["touch_input"]="true";
			}
			else
			{
				launcherData["touch_input"]="false";
			}
			#endregion

			#region [ load dictionary ]
			// The merged locale dictionary serves every later FindResource lookup. It is kept in
			// dict so it can be passed to the settings, about and news windows.
			dict=new ResourceDictionary();
			dict.Source=UITool.getResourceURI(@"res\lang\"+launcherData["locale"]+@".xaml");
			this.Resources.MergedDictionaries.Add(dict);
			
			cmbComport.setAutomatic((string)FindResource("INTERFACE_AUTOMATIC"));
			cmbComport.setBluetooth(((string)FindResource("INTERFACE_BLUETOOTH")+" "));
			
			// A stored port is applied only when it starts with COM, in any case; otherwise the
			// combo keeps its own default selection.
			string comport=regkey.GetValue("Comport","").ToString();
			if(comport.ToUpper().StartsWith("COM"))
			{
				cmbComport.setComport(comport);
			}
			cmbComport.PortChanged+=OnComportSelectionChanged;
			// Called directly with null arguments so a search for the current selection starts
			// before the user changes anything.
			OnComportSelectionChanged(null,null);
			#endregion

			#region [ loading plugins ]
			plugins=PluginManager.loadPlugins(launcherData["app_dir"]);
			toolplugins=ToolPluginManager.loadPlugins(launcherData["app_dir"]);
			// Each tool plugin receives this control through registerTool, which gives it
			// addToolMenuItem to fill toolMenuItems for the tools menu.
			foreach(ToolInterface plugin in toolplugins)
			{
				plugin.registerTool(this);
			}
			showToolsButton(true);
			#endregion

			#region [ loading manual ]
			// The manual list is loaded for the current locale; showManualsButton hides the button
			// when the list is empty.
			ManualManager.load(Path.Combine(launcherData["app_dir"],@"manual\manual.ini"),launcherData["locale"]);
			showManualsButton(true);
			#endregion

			#region [ loading legacy program tables ]
			legacyHelper = new LegacyProgramHelper();
			// The mapping from device names to legacy programs is used by startDeviceConfig when
			// no plugin takes a device.
			legacyHelper.load(Path.Combine(launcherData["app_dir"],@"legacy\DeviceMapping.xml"));
			#endregion

			#region [ update checker ]
			// An UpdateInterval of 0 turns the check off. The values 1, 2 and 3 require at least
			// 1, 7 or 30 whole days since the last check. For example, interval 2 with the last
			// check 6.9 days ago truncates to 6 days, so no check runs. Values above 3 never start
			// a check.
			int updateInterval=Convert.ToInt16(regkey.GetValue("UpdateInterval",1));
			if(updateInterval>0)
			{
				DateTime lastUpdate=UpdateManager.getLastUpdated();
				int days=(int)(DateTime.Now-lastUpdate).TotalDays;

				if(
						(days>=1 && updateInterval==1)||
						(days>=7 && updateInterval==2)||
						(days>=30 && updateInterval==3)
				)
				{
					// The check runs on its own thread so the update lookup does not hold up
					// startup; its dialog goes back through the dispatcher.
					Thread check=new Thread(new ThreadStart(updateCheckThread));
					check.Start();
				}
			}
			#endregion

			#region [ news check ]
			try{
				NewsManager nm=new NewsManager(appdir);
				// If a newer news item is installed than the last one read, opening the news
				// reader is queued at Background priority, so it runs after init returns. Any
				// exception here is swallowed.
				if(nm.getLatestInstalled()>nm.getLastRead())
				{
					Dispatcher.Invoke(DispatcherPriority.Background,new Action(() =>
					            	{
					            		MainMenu.MainMenuEventArgs args=new MainMenu.MainMenuEventArgs();
					            		args.menuitem="newsreader";
					            		OnToolsSelection(this,args);
					            	}));
				}
			}catch(Exception){
				//ignore
			}
			#endregion
		}
		
		/// <summary>
		/// Runs on every keyboard focus change in the main window: a focused TextBox shows the
		/// touch keyboard, and anything else hides it.
		/// </summary>
		private void OnElementGotKeyboardFocus(object sender,RoutedEventArgs args)
		{
			object focusedElement=FocusManager.GetFocusedElement(getMainWindow());
			if(focusedElement is TextBox)
			{
				object parent=((TextBox)focusedElement).Parent;
				// A TextBox inside a Grid whose parent type is named NumberBox gets a numeric
				// input scope first, so the keyboard opens with its number layout. The type name
				// is compared as a string.
				if(parent is Grid && (parent as Grid).Parent.GetType().Name=="NumberBox")
				{
					System.Windows.Input.InputScope inputScope=new System.Windows.Input.InputScope();
					inputScope.Names.Add(new System.Windows.Input.InputScopeName(System.Windows.Input.InputScopeNameValue.Number));
					((TextBox)focusedElement).InputScope=inputScope;
				}
				//show touch keyboard
				softKeyboard.ShowTouchKeyboard();
			}
			else
			{
				//hide touch keyboard
				softKeyboard.HideTouchKeyboard();
			}
		}
		
		/// <summary>
		/// Runs on a worker thread. An update counts as needed when a new installer is required,
		/// when any component is not current, or when news has an update.
		/// </summary>
		private void updateCheckThread()
		{
			try{
				bool updateNeeded=false;
				UpdateManager updater=new UpdateManager(launcherData["app_dir"]);
				if(updater.newInstallerNeeded())
				{
					updateNeeded=true;
				}
				else{
					foreach(UpdateManager.Component comp in updater.getComponentList())
					{
						if(!comp.isCurrent)
						{
							updateNeeded=true;
							break;
						}
					}
				}
				
				if(new NewsManager(launcherData["app_dir"]).updateAvailable())
				{
					updateNeeded=true;
				}
				
				if(updateNeeded)
				{
					// The question dialog is built through the dispatcher because UI objects
					// belong to the UI thread. On OK the updater is started, any failure to start
					// it is ignored, and the main window closes anyway.
					Dispatcher.BeginInvoke(DispatcherPriority.Background,new Action(() => {
						        	               	QuestionWindow hw=new QuestionWindow();
						        	               	hw.Owner=getMainWindow();
						        	               	hw.Content=(string)FindResource("UPDATE_AVAILABLE");
						        	               	hw.Header=getMainWindow().Title;
				        	               	hw.ShowDialog();
			        	               	
						        	               	if(hw.WasOK)
						        	               	{
						        	               		try{
						        	               			new UpdateManager(launcherData["app_dir"]).startUpdater("-startupdate");
						        	               		}catch(Exception){
						        	               			//ignore
						        	               		}
						        	               		getMainWindow().Close();
						        	               	}
						        	               }));
				}
				// The check time is recorded even when nothing was found, but not after an
				// exception, so a failed check runs again at the next start.
				UpdateManager.setLastUpdated();
			}catch{
				//ignore
			}
		}
		
		/// <summary>
		/// Maps the installed UI culture: a name starting with "de" gives deutsch and one starting
		/// with "fr" gives french. For example, "de-AT" gives deutsch and "it-IT" gives english.
		/// </summary>
		private string getDefaultLanguage()
		{
			string result="english";
			string uiCulture=CultureInfo.InstalledUICulture.Name;
			if(uiCulture.StartsWith("de"))
			{
				result="deutsch";
			}
			if(uiCulture.StartsWith("fr"))
			{
				result="french";
			}
			return result;
		}
		
		private void OnComportSelectionChanged(object sender,EventArgs e)
		{
			// The combo stays disabled while the worker thread switches ports; changeComport
			// enables it again through the dispatcher. The timer also calls this, with itself as
			// sender.
			cmbComport.IsEnabled=false;
			Thread thread=new Thread(changeComport);
			thread.Start(cmbComport.getSelectedComport());
		}
		
		/// <summary>
		/// Runs on a worker thread, so every UI change goes through Dispatcher.BeginInvoke. It
		/// always stops the old finder and resets the counters. An empty port name shows the
		/// no-interface state and arms the retry timer.
		/// </summary>
		private void changeComport(object newcomport)
		{
            #region [ stop any search thread and reset status counter ]
            if (finder != null)
			{
                    finder.stopSearch();
                    finder = null;
			}
            searchState = 0;
            searchCount = 0;
            noDeviceFound=3;
            #endregion
            #region [ start a search thread for the new com port address ] 
            String newport = newcomport.ToString();
            if(newport!=null && newport!="")
            {
                // The old entry is removed first because Dictionary.Add throws on an existing key.
                if (launcherData.ContainsKey("com_port"))
                {
                	launcherData.Remove("com_port");
                }
                launcherData.Add("com_port", newport);
                // Each port gets a new finder, and onSearchEvent then runs on that finder's
                // thread.
                finder = new DeviceFinder(newport);
                finder.searchEvent += onSearchEvent;
                finder.startSearch();
                if (InterfaceRecheckTimer != null)
                {
                    InterfaceRecheckTimer.Stop();
                    InterfaceRecheckTimer = null;
                }
            }
            else
            {
                //if we have no port - perhaps bad
            	Dispatcher.BeginInvoke(new Action(() => {
            	                       	icoDeviceState.ToolTip = (string)FindResource("ERROR_NO_MPX_INTERFACE");
            	                       	icoDeviceState.Source = UITool.getImageResource("/res/device_error.png");
            	                       }));
            	// The Tag check attaches the Tick handler only once; without it, each empty-port
            	// pass would add another handler.
            	if(InterfaceRecheckTimer!=null && InterfaceRecheckTimer.Tag==null)
            	{
	            	InterfaceRecheckTimer.Tick+=OnComportSelectionChanged;
	            	InterfaceRecheckTimer.Interval=new TimeSpan(0,0,1);
	            	InterfaceRecheckTimer.Start();
	            	InterfaceRecheckTimer.Tag="interfacecheck";
            	}
            	// The toast appears only when nothing is running, so it does not cover an active
            	// page.
            	if(!app_running)
            	{
            		Dispatcher.BeginInvoke(new Action(() => {
            		                       	showComState(STATE_NOINTERFACE);
            		                       }));
            	}

            }
            #endregion
			Dispatcher.BeginInvoke(new Action(() => {
			                       	cmbComport.IsEnabled=true;
			                       }));
		}
		
		/// <summary>
		/// Runs on the finder's thread. DEVICE_FOUND is dropped while fewer than three NO_DEVICE
		/// events have followed a failed start; otherwise the search stops and the open port moves
		/// from the event args into the local serialport, which is handed to startDeviceConfig.
		/// </summary>
		private void onSearchEvent(object sender,DeviceFinder.DeviceFinderEventArgs e)
		{
			SerialPort serialport=e.serialport;
			if(e.eventType==DeviceFinder.EventType.DEVICE_FOUND)
			{
				if(noDeviceFound<3)
				{
					return;
				}
                e.serialport=null;
                finder.stopSearch();
			}
			// Send is the highest dispatcher priority, so search results are handled ahead of
			// other queued work.
			Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
			                        	switch(e.eventType)
			                        	{
											
				                        	case DeviceFinder.EventType.COMPORT_BUSY:
				                        		icoDeviceState.Source = UITool.getImageResource("/res/device_error.png");
				                        		icoDeviceState.ToolTip = (string)FindResource("ERROR_OPEN_INTERFACE")+" "+e.port;
				                        		if(!app_running)
				                        		{
				                        			showComState(STATE_INTERFACEBUSY);
				                        		}
				                        		else
				                        		{
				                        			showComState(STATE_HIDDEN);
				                        		}
				                        		break;
				                        	
											case DeviceFinder.EventType.DEVICE_FOUND:
												// A non-empty title means a plugin page or a legacy
												// program started. Anything else sets noDeviceFound
												// to 0, so three NO_DEVICE events must pass before
												// the next DEVICE_FOUND is handled.
												string title=startDeviceConfig(e.device,e.port,serialport);
												if(title!=null && title!="")
												{
													icoDeviceState.Source = UITool.getImageResource("/res/device_connected.png");
													icoDeviceState.ToolTip = (string)FindResource("DEVICE_FOUND")+" "+e.port;
													showComState(STATE_HIDDEN);
													lblConnectedDevice.Content = title;
													icoDeviceState.ToolTip = (string)FindResource("DEVICE_FOUND")+" "+e.port+": "+title;
								                	searchCount=0;
								                	searchState=0;
												}
												else
												{
													noDeviceFound=0;
													// The stopped search thread restarts the search
													// with its TASK_END, once it has ended.
													restartSearch=(deviceHandler==null);
												}
												break;
												
				                        	case DeviceFinder.EventType.NO_DEVICE:
				                        		icoDeviceState.ToolTip = (string)FindResource("DEVICE_SEARCH")+" "+e.port;
				                        		// The icon alternates. In state 0 the first event
				                        		// switches to the inactive icon and state 1. In
				                        		// state 1 the count must pass 5, so the search icon
				                        		// returns on the seventh event and shows for one
				                        		// event out of every seven.
				                        		searchCount++;
				                        		if(searchState==0)
				                        		{
				                        			if(searchCount>=1)
				                        			{
				                        				icoDeviceState.Source = UITool.getImageResource("/res/device_inactive.png");
				                        				searchCount=0;
				                        				searchState=1;
				                        			}
				                        		} else
				                        		{
				                        			if(searchCount>5)
				                        			{
				                        				icoDeviceState.Source = UITool.getImageResource("/res/device_search.png");
				                        				searchCount=0;
				                        				searchState=0;
				                        			}
				                        		}
				                        		if(!app_running)
				                        		{
				                        			showComState(STATE_NO_DEVICE);
				                        		}
				                        		else
				                        		{
				                        			showComState(STATE_HIDDEN);
				                        		}
				                        		noDeviceFound++;
				                        		break;
												
											case DeviceFinder.EventType.TASK_END:
												// Only the TASK_END of the current finder restarts
												// the search, so the end of a replaced finder
												// changes nothing.
												if(restartSearch && sender==finder)
												{
													finder.startSearch();
												}
												restartSearch=false;
												break;
												
				                        	default:
				                        		break;
				                        		
			                        	}
			                        }));
		}
		
		/// <summary>
		/// Strips leading C, O and M characters from the upper-cased port, so "com7" becomes
		/// "COM7", then "7", then 7. The first plugin that returns a handler wins. With a window
		/// the device name is returned; without one the result is "" and the port is left with that
		/// plugin. If no plugin takes the device, the port is closed and the legacy mapping is
		/// consulted.
		/// </summary>
		private string startDeviceConfig(string devicename,string port,SerialPort serialport)
		{
			string windowTitle="";
			int comport=0;
			
			//found device, prepare for start
			port=port.ToUpper().TrimStart(new char[]{'C','O','M'});
			comport=Convert.ToInt16(port);
			
			{
				//dynamic plugin support documentation:
				// * every plugin will receive a device name
				// * every plugin will receive a port
				// * every plugin will receive an opened serial port
				// * you have to close the serial port in your code when it is no longer needed
				// * you have to open and close a new serial port at the selected port when needed
				
				cmbComport.IsEnabled=false;
				foreach(HandlerInterface plugin in plugins)
				{
					// Each plugin gets its own data object. deviceHandler is overwritten on each
					// pass, so it ends up null when no plugin takes the device.
					DeviceInterfaceImpl deviceData=new DeviceInterfaceImpl();
					deviceData.name=devicename;
					deviceData.comport=comport;
					deviceData.language=launcherData["locale"];
					deviceData.port=serialport;
					deviceHandler=plugin.handleDevice(this,deviceData);
					if(deviceHandler!=null)
					{
						// Finished is attached before the page is shown, so the launcher state is
						// restored when the plugin ends.
						deviceHandler.Finished+=OnPluginHandlerFinished;
						UserControl wsf=deviceHandler.getWindow();
						string name=deviceHandler.getDeviceName();
						if(wsf!=null)
						{
							showPage(wsf,name);
							app_running=true;
							showToolsButton(false);
							showManualsButton(false);
							return name;
						}
						else
						{
							return "";
						}
					}
				}
			}
			try
			{
				// Exceptions from closing the port are ignored, so the legacy lookup always
				// follows.
				serialport.Close();
			}catch{}
			
			ProgramInfo li=legacyHelper.getProgramInfo(devicename);
			if(li!=null)
			{
				noDeviceFound=0;
				string fileName=Path.Combine(launcherData["app_dir"],@"Legacy\",li.programPath);
				string commandLine=Path.GetFileName(fileName);
				string workingDirectory=Path.GetDirectoryName(fileName);
				string locale=launcherData["locale"];
				// For the legacy program, any locale other than deutsch or english falls back to
				// english when the language file name is built.
				if(locale!="deutsch" && locale!="english")
				{
					locale="english";
				}
				// Port numbers above 16 are refused with a hint that names the port. The empty
				// result makes onSearchEvent treat the start as failed.
				if(comport>16)
				{
					HintWindow hw=new HintWindow();
		               	hw.Owner=getMainWindow();
		               	hw.Content=((string)FindResource("COMPORT_NUMBER_TOO_HIGH")).Replace("$COMPORT$",comport.ToString());
		               	hw.Header=getMainWindow().Title;
	               		hw.Show();
					return "";
				}
				legacy=new LegacyProgramStarter(commandLine,workingDirectory,comport,locale+".ln");
				legacy.exitEvent+=onLegacyProgramExit;

				// The legacy main window, found by its localized name from the mapping, is moved
				// to the screen point at 100,90 within this control, together with the window
				// handle of contentGrid.
				Point position=PointToScreen(new Point(100,90));
				HwndSource hWndS=(HwndSource)HwndSource.FromVisual(contentGrid);
				string mainWindowName=li.localeList[locale].windowName;
				legacy.setMainWindowMove(mainWindowName,(int)position.X,(int)position.Y,hWndS.Handle);
				legacy.start();
				app_running=true;
				showToolsButton(false);
				showManualsButton(false);
				windowTitle=li.getTitleForDevice(locale,devicename);
			}
			return windowTitle;
		}
		
		/// <summary>
		/// Used by device handlers, tool results and the news page. Plugin menu items and every
		/// MainMenuSelection subscriber are dropped at once on the calling thread. The rest runs on
		/// the dispatcher: it restarts the kept finder, resets the run flags, shows the connection
		/// controls again and clears the close guards.
		/// </summary>
		private void OnPluginHandlerFinished(object sender,EventArgs args)
		{
			mainMenuItems.Clear();
			this.MainMenuSelection=null;
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded,new Action(() => {
			                       	lblConnectedDevice.Content="";
			                       	if(finder!=null)
			                       	{
			                       		finder.startSearch();
			                       	}
			                       	app_running=false;
			                       	plugin_running=false;
			                       	deviceHandler=null;
                                    UITool.BringWindowToTop(new WindowInteropHelper(getMainWindow()).Handle);
			                       	cmbComport.IsEnabled=true;
			                       	showToolsButton(true);
			                       	showManualsButton(true);

			                       	icoDeviceState.Visibility = Visibility.Visible;
			                       	cmbComport.Visibility = Visibility.Visible;
			                       	lblComportLabel.Visibility = Visibility.Visible;
			                       	imgConnectionBackground.Visibility = Visibility.Visible;
                            
			                       	lblPluginRunning.Visibility=Visibility.Hidden;
			                       	lblPluginRunning.Content="";
			                       	allowClose();
			                       }));
		}
		
		/// <summary>
		/// Same restore steps as OnPluginHandlerFinished, except that menu items and deviceHandler
		/// are left alone and the connection controls are not touched, since a legacy start does
		/// not hide them.
		/// </summary>
		private void onLegacyProgramExit(object sender,LegacyProgramStarter.LegacyProgramStarterEventArgs args)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded,new Action(() => {
			                       	lblConnectedDevice.Content="";
			                       	if(finder!=null)
			                       	{
			                       		finder.startSearch();
			                       	}
			                       	app_running=false;
			                       	plugin_running=false;
                                    UITool.BringWindowToTop(new WindowInteropHelper(getMainWindow()).Handle);
			                       	cmbComport.IsEnabled=true;
			                       	showToolsButton(true);
			                       	showManualsButton(true);
			                       	allowClose();
			                       }));
		}

		/** MDI interface closed */
		private void OnMDIClosed(object sender,EventArgs e)
		{
			if(currentMDI!=null)
			{
				currentMDI=null;
			}
		}

		/** hover menu button */
		private void OnMenuEnter(object sender, MouseEventArgs e)
		{
			btnMenu.Source=UITool.getImageResource("/res/menu_highlighted.png");
		}

		/** no hover menu button */
		private void OnMenuLeave(object sender, MouseEventArgs e)
		{
			btnMenu.Source=UITool.getImageResource("/res/menu.png");
		}
		
		/** menu button mouse down */
		private void OnMenuDown(object sender, MouseButtonEventArgs e)
		{
			if(e.ChangedButton==MouseButton.Left)
			{
				menuCount++;
				// The mouse is captured so the release arrives here even when it happens outside
				// the button.
				Mouse.Capture(btnMenu);
			}
		}

		/** menu button mouse up -> show/hide menu if we have clicked a single time*/
		private void OnMenuUp(object sender, MouseButtonEventArgs e)
		{
			// With no menu open, the menu opens only when the release lies inside the button and
			// exactly one press was counted. A release outside resets the count, and a count above
			// 1 opens nothing. With a menu open, the release closes it, and OnMenuClosed resets
			// the state.
			if(e.ChangedButton==MouseButton.Left)
			{
				if(menu==null)
				{
					Point pos=e.GetPosition(btnMenu);
					if(pos.X>=0 && pos.Y>=0 && pos.X<=btnMenu.ActualWidth && pos.Y<=btnMenu.ActualHeight)
					{
						if(menuCount==1)
						{
							menu=new MainMenu();
							menu.Clicked+=OnMenuSelection;
							menu.Closed+=OnMenuClosed;
							if(
								(deviceHandler!=null && deviceHandler.showMainMenuItems()) ||
								plugin_running
							){
								// Plugin entries come first, followed by a separator only when
								// there is at least one entry.
								foreach(KeyValuePair<string,string> item in mainMenuItems)
								{
									menu.addItem(item.Key,"  "+item.Value+"  ");
								}
								if(mainMenuItems.Count!=0)
								{
									menu.addSeparator();
								}
							}
							// Settings and online update are offered only while no device program
							// or tool runs.
							if(!app_running)
							{
								menu.addItem("launcher_settings","  "+(string)FindResource("MENU_SETTINGS")+"  ");
								menu.addItem("launcher_update","  "+(string)FindResource("MENU_ONLINEUPDATE")+"  ");
							}

							menu.addItem("launcher_about","  "+(string)FindResource("MENU_INFO")+"  ");
							menu.addItem("launcher_exit","  "+(string)FindResource("MENU_EXIT")+"  ");

							// The bottom-right corner of the button is converted from device
							// pixels to WPF units for the menu position. The main window stays
							// Topmost until the menu closes.
							Point pt=new Point(btnMenu.Width,btnMenu.Height);
							Point abs=btnMenu.PointToScreen(pt);
							Point wpfp=UITool.realPixelsToWpf(Window.GetWindow(this),abs);
							getMainWindow().Topmost=true;
							menu.Left=wpfp.X;
							menu.Top=wpfp.Y;
							menu.Owner=Window.GetWindow(this);
							menu.Show();
						}
					}
					else
					{
						menuCount=0;
					}
				}
				else
				{
					menu.Close();
					getMainWindow().Topmost=false;
				}
				Mouse.Capture(null);
			}
			else
			{
				Mouse.Capture(null);
				menuCount=0;
				getMainWindow().Topmost=false;
			}
		}
		
		/** menu closed */
		private void OnMenuClosed(object sender, EventArgs e)
		{
			menu=null;
			menuCount=0;
			getMainWindow().Topmost=false;
		}

		/** menu item selected */
		private void OnMenuSelection(object sender, MainMenu.MainMenuEventArgs args)
		{
			//exit application if exit.
			if(args.menuitem == "launcher_exit")
			{
				// The checks are independent ifs, so after a built-in key is handled it is still
				// forwarded to MainMenuSelection below. Closing can be cancelled by OnClosing.
				getMainWindow().Close();
			}
			//launcher settings
			if(args.menuitem=="launcher_settings")
			{
				// The dialog is filled from the registry. All three values are written back after
				// it closes, whatever button was used; the language is saved later by
				// OnMainWindowClosed from launcherData.
				settingsWindow=new SettingsWindow(dict,MessageToast.Scale);
				settingsWindow.Language=launcherData["locale"];
				settingsWindow.Update=Convert.ToInt16(regkey.GetValue("UpdateInterval",1));
				settingsWindow.Scaling=Convert.ToInt16(regkey.GetValue("DisplayScale",100));
				settingsWindow.Fullscreen=(regkey.GetValue("Fullscreen","false").ToString()=="true");
				settingsWindow.Owner=getMainWindow();
				bool oldFullscreen=settingsWindow.Fullscreen;int oldScaling=settingsWindow.Scaling;
                settingsWindow.ShowDialog();
                regkey.SetValue("Fullscreen", (settingsWindow.Fullscreen	? "true" : "false"));
                regkey.SetValue("DisplayScale", settingsWindow.Scaling.ToString());
                regkey.SetValue("UpdateInterval", settingsWindow.Update.ToString());
				
				// A change of language, fullscreen or scale reopens the UI. launcherData is
				// updated before Close, so OnMainWindowClosed stores the new locale before the new
				// window exists. ShowDialog then blocks inside this handler until that window
				// closes.
				if(launcherData["locale"]!=settingsWindow.Language || oldFullscreen!=settingsWindow.Fullscreen ||oldScaling!=settingsWindow.Scaling)
				{
					launcherData["scale"]=settingsWindow.Scaling.ToString();
					launcherData["locale"]=settingsWindow.Language;
					if(finder!=null)
					{
						finder.stopSearch();
						finder=null;
					}
			        getMainWindow().Close();
			        if (regkey.GetValue("Fullscreen", "false").ToString() == "true")
			        {
				        FullscreenWindow wnd = new FullscreenWindow();
				        wnd.ShowDialog();
			        }
			        else
			        {
				        MainWindow wnd = new MainWindow();
				        wnd.ShowDialog();
			        }
				}
			}
			//system update check
			if(args.menuitem=="launcher_update")
			{
				// Runs on the UI thread. Any exception sets error, and then the check time is not
				// recorded.
				bool updatefound=false;
				bool error=false;
				try{
					UpdateManager updater=new UpdateManager(launcherData["app_dir"]);
					if(updater.newInstallerNeeded())
					{
						updatefound=true;
					}
					else
					{
						foreach(UpdateManager.Component comp in updater.getComponentList())
						{
							if(!comp.isCurrent)
							{
								updatefound=true;
								break;
							}
						}
					}
					if(new NewsManager(launcherData["app_dir"]).updateAvailable())
					{
						updatefound=true;
					}
				}catch{
					error=true;
				}
				if(!error)
				{
					if(updatefound)
					{
						//hint: update is available!
						QuestionWindow hw=new QuestionWindow();
		               	hw.Owner=getMainWindow();
		               	hw.Content=(string)FindResource("UPDATE_AVAILABLE");
		               	hw.Header=getMainWindow().Title;
	               		hw.ShowDialog();
	               	
		               	if(hw.WasOK)
		               	{
		               		try{
		               			UpdateManager updater=new UpdateManager(launcherData["app_dir"]);
		               			updater.startUpdater("-startupdate");
		               		}catch(Exception){
		               			//ignore
		               		}
		               		getMainWindow().Close();
		               	}
		               	UpdateManager.setLastUpdated();
					}
					else
					{
						//hint: everything is updated
						UpdateManager.setLastUpdated();
						HintWindow hw=new HintWindow();
		               	hw.Owner=getMainWindow();
		               	hw.Content=(string)FindResource("UPDATE_NOT_AVAILABLE");
		               	hw.Header=getMainWindow().Title;
		               	hw.Show();
					}
				}
				else
				{
					//hint: error occured
					HintWindow hw=new HintWindow();
	               	hw.Owner=getMainWindow();
	               	hw.Content=(string)FindResource("UPDATE_ERROR");
	               	hw.Header=getMainWindow().Title;
	               	hw.Show();
				}
			}
			if(args.menuitem=="launcher_about")
			{
				// The build date is read from the linker timestamp of the running assembly.
				DateTime buildDate = getBuildDate(Assembly.GetExecutingAssembly());
				new AboutWindow(dict,buildDate.ToString("dd.MM.yyyy, HH:mm"),MessageToast.Scale){Owner=getMainWindow()}.ShowDialog();
			}

			// redirect to plugin menus if not an internal command
			if(MainMenuSelection!=null)
			{
				MenuEventArgs mains=new MenuEventArgs();
				mains.selectedKey=args.menuitem;
				MainMenuSelection(this,mains);
			}
		}

		/** hover tools button */
		private void OnToolsEnter(object sender, MouseEventArgs e)
		{
			btnTools.Source=UITool.getImageResource("/res/tools_highlighted.png");
		}

		/** no hover tools button */
		private void OnToolsLeave(object sender, MouseEventArgs e)
		{
			btnTools.Source=UITool.getImageResource("/res/tools.png");
		}
		
		/** tools button mouse down */
		private void OnToolsDown(object sender, MouseButtonEventArgs e)
		{
			if(e.ChangedButton==MouseButton.Left)
			{
				toolsCount++;
				// Same press counting as the menu button, but the capture goes to the sender.
				Mouse.Capture((IInputElement)sender);
			}
		}

		/** tools button mouse up -> show/hide menu if we have clicked a single time*/
		private void OnToolsUp(object sender, MouseButtonEventArgs e)
		{
			// Follows the same open and close rules as OnMenuUp. Tool plugin entries come first,
			// then always the news reader entry, whose text is read straight from dict.
			if(e.ChangedButton==MouseButton.Left)
			{
				if(tools==null)
				{
					Point pos=e.GetPosition((IInputElement)sender);
					if(pos.X>=0 && pos.Y>=0 && pos.X<=((FrameworkElement)sender).ActualWidth && pos.Y<=((FrameworkElement)sender).ActualHeight)
					{
						if(toolsCount==1)
						{
							tools=new MainMenu();
							tools.Clicked+=OnToolsSelection;
							tools.Closed+=OnToolsClosed;
							foreach(KeyValuePair<string,string> item in toolMenuItems)
							{
								tools.addItem(item.Key,"  "+item.Value+"  ");
							}
							tools.addItem("newsreader","  "+dict["NEWS_MENUTITLE"]+"  ");

							Point pt=new Point(btnTools.Width,btnTools.Height);
							Point abs=btnTools.PointToScreen(pt);
							Point wpfp=UITool.realPixelsToWpf(Window.GetWindow(this),abs);
							getMainWindow().Topmost=true;
							tools.Left=wpfp.X;
							tools.Top=wpfp.Y;
							tools.Owner=Window.GetWindow(this);
							tools.Show();
						}
					}
					else
					{
						toolsCount=0;
					}
				}
				else
				{
					tools.Close();
					getMainWindow().Topmost=false;
				}
				Mouse.Capture(null);
			}
			else
			{
				Mouse.Capture(null);
				toolsCount=0;
				getMainWindow().Topmost=false;
			}
		}
		
		/** tools closed */
		private void OnToolsClosed(object sender, EventArgs e)
		{
			tools=null;
			toolsCount=0;
			getMainWindow().Topmost=false;
		}

		/** tools item selected */
		private void OnToolsSelection(object sender, MainMenu.MainMenuEventArgs args)
		{
			// The news reader gets a NewsPage; any other key goes to the first tool plugin that
			// returns a result. If nothing handles the key, nothing changes. The news page has an
			// empty title, so the plugin label stays blank.
			UserControl page=null;
			string title = "";
			{
				if(args.menuitem == "newsreader")
				{
					page=new NewsPage(dict,launcherData["locale"]);
					((NewsPage)page).Finished+=OnPluginHandlerFinished;
				}
				else
				{
					foreach(ToolInterface plugin in toolplugins)
					{
						ToolResultInterface result=plugin.handle(args.menuitem);
						if(result!=null)
						{
							result.Finished+=OnPluginHandlerFinished;
							contentGrid.Visibility=Visibility.Hidden;
							page=result.getWindow();

							title = result.getName();

							
							break;
						}
					}
				}
			}
			currentWSF=page;
			if(page!=null)
			{
				showPage(currentWSF, title);
				app_running=true;
				plugin_running=true;
				lblPluginRunning.Visibility=Visibility.Visible;
				lblPluginRunning.Content=title;
				showToolsButton(false);
				showManualsButton(false);
				cmbComport.IsEnabled=false;
				// The search stops but finder is kept, so OnPluginHandlerFinished can start it
				// again.
				if(finder!=null)
				{
					finder.stopSearch();
				}
				icoDeviceState.Source = UITool.getImageResource("/res/device_inactive.png");
				icoDeviceState.Visibility = Visibility.Hidden;
				cmbComport.Visibility = Visibility.Hidden;
				lblComportLabel.Visibility = Visibility.Hidden;
				imgConnectionBackground.Visibility = Visibility.Hidden;
				showComState(STATE_HIDDEN);
			}
		}
		
		private void showToolsButton(bool visible)
		{
			// Hidden keeps the layout space, so the other controls do not move.
			if(visible)
			{
				btnTools.Visibility=Visibility.Visible;
				lblTools.Visibility=Visibility.Visible;
			}else{
				btnTools.Visibility=Visibility.Hidden;
				lblTools.Visibility=Visibility.Hidden;
			}
		}

		/** hover manuals button */
		private void OnManualsEnter(object sender, MouseEventArgs e)
		{
			btnManuals.Source=UITool.getImageResource("/res/manual_highlighted.png");
		}

		/** no hover manuals button */
		private void OnManualsLeave(object sender, MouseEventArgs e)
		{
			btnManuals.Source=UITool.getImageResource("/res/manual.png");
		}
		
		/** manuals button mouse down */
		private void OnManualsDown(object sender, MouseButtonEventArgs e)
		{
			if(e.ChangedButton==MouseButton.Left)
			{
				manualsCount++;
				Mouse.Capture((IInputElement)sender);
			}
		}

		/** manuals button mouse up -> show/hide menu if we have clicked a single time*/
		private void OnManualsUp(object sender, MouseButtonEventArgs e)
		{
			if(e.ChangedButton==MouseButton.Left)
			{
				if(manuals==null)
				{
					Point pos=e.GetPosition((IInputElement)sender);
					if(pos.X>=0 && pos.Y>=0 && pos.X<=((FrameworkElement)sender).ActualWidth && pos.Y<=((FrameworkElement)sender).ActualHeight)
					{
						if(manualsCount==1)
						{
							manuals=new MainMenu();
							manuals.Clicked+=OnManualsSelection;
							manuals.Closed+=OnManualsClosed;
							// Separators carry their own text. Manual entries are indented further
							// and use the manual file path as their key, which OnManualsSelection
							// combines with the program folder.
							foreach(ManualManager.Item item in ManualManager.getList())
							{
								if(item is ManualManager.SeparatorItem)
								{
									manuals.addSeparator("  "+item.text+"   ");
								}
								else if(item is ManualManager.ManualItem)
								{
									manuals.addItem(((ManualManager.ManualItem)item).manualFile,"       "+item.text+"   ");
								}
							}

							Point pt=new Point(btnManuals.Width,btnManuals.Height);
							Point abs=btnManuals.PointToScreen(pt);
							Point wpfp=UITool.realPixelsToWpf(Window.GetWindow(this),abs);
							getMainWindow().Topmost=true;
							manuals.Left=wpfp.X;
							manuals.Top=wpfp.Y;
							manuals.Owner=Window.GetWindow(this);
							manuals.Show();
						}
					}
					else
					{
						manualsCount=0;
					}
				}
				else
				{
					manuals.Close();
					getMainWindow().Topmost=false;
				}
				Mouse.Capture(null);
			}
			else
			{
				Mouse.Capture(null);
				manualsCount=0;
				getMainWindow().Topmost=false;
			}
		}
		
		/** manuals closed */
		private void OnManualsClosed(object sender, EventArgs e)
		{
			manuals=null;
			manualsCount=0;
			getMainWindow().Topmost=false;
		}

		/** manuals item selected */
		private void OnManualsSelection(object sender, MainMenu.MainMenuEventArgs args)
		{
			try
			{
				string pathToLaunch=Path.Combine(launcherData["app_dir"],args.menuitem);
				// The shell opens the document with its registered program; any failure is
				// reported with a hint window.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(pathToLaunch){UseShellExecute=true});
			}
			catch(Exception){
				//show hint that there is something wrong
				HintWindow hw=new HintWindow();
					hw.Header=(string)FindResource("MANUAL_OPEN_FAILED_TITLE");
					hw.Content=(string)FindResource("MANUAL_OPEN_FAILED_TEXT");
	               	hw.Owner=Window.GetWindow(this);
	               	hw.ShowDialog();
				return;
			}
		}
		
		private void showManualsButton(bool visible)
		{
			// The button shows only when requested and when at least one manual was loaded.
			if(visible && !ManualManager.isEmpty())
			{
				btnManuals.Visibility=Visibility.Visible;
				lblManuals.Visibility=Visibility.Visible;
			}else{
				btnManuals.Visibility=Visibility.Hidden;
				lblManuals.Visibility=Visibility.Hidden;
			}
		}
		
		/// <summary>
		/// Raises a window after a delay. Its thread starts in the constructor and loops without
		/// sleeping until 800 ms have passed since start, then brings the window to top and sets
		/// finished. setPoint restarts that delay by resetting start, which the loop reads on each
		/// pass.
		/// </summary>
		private class SubWindowMover
		{
			private IntPtr windowHandle;
			private DateTime start;
			private int x;
			private int y;
			public bool finished;
			
			public SubWindowMover(IntPtr windowHandle,int x,int y)
			{
				this.windowHandle=windowHandle;
				this.x=x;
				this.y=y;
				this.start=DateTime.Now;
				Thread thread=new Thread(new ThreadStart(worker));
				thread.Start();
			}
			
			public void setPoint(int x,int y)
			{
				this.start=DateTime.Now;
			}
			
			private void worker()
			{
				TimeSpan diff=DateTime.Now-start;
				while(diff.TotalMilliseconds<800)
				{
					diff=DateTime.Now-start;
				}
				UITool.BringWindowToTop(windowHandle);
				finished=true;
			}
		}
		
		/** Called when the main window was closed. -> close all sub windows */
		private void OnMainWindowClosed(object sender,EventArgs e)
		{
			// Stops the search, force-stops a legacy program and closes the settings window, then
			// saves the selected port and the current locale for the next start.
			if(finder!=null)
			{
				finder.stopSearch();
			}
			if(legacy!=null)
			{
				legacy.forceStop();
			}
			if(settingsWindow!=null)
			{
				settingsWindow.Close();
				settingsWindow=null;
			}
			string comport=cmbComport.SelectedItem.ToString();
			regkey.SetValue("Comport",comport);
			regkey.SetValue("Locale",launcherData["locale"]);
		}

		/** called when the main window is getting focus -> move other windows with it */
		void OnMainWindowActivated(object sender, EventArgs e)
		{
			// Keeps the legacy program's window above the launcher; any exception while raising it
			// is ignored. In fullscreen the scaling is applied again.
			if(legacy!=null && legacy.isRunning())
			{
				try{
					UITool.BringWindowToTop(legacy.processInfo.MainWindowHandle);
				}catch{}
			}
			if(fullscreen)
			{
				OnMainWindowSizeChanged(sender,e);
			}
		}
		
		private void OnMainWindowSizeChanged(object sender,EventArgs e)
		{
			// Scales only when init stored a factor in Tag. The grid is first reset to its natural
			// size and laid out, so ActualWidth and ActualHeight are unscaled.
			if(Tag!=null)
			{
				windowGrid.RenderTransform=null;
				windowGrid.Width=double.NaN;
				windowGrid.Height=double.NaN;
				windowGrid.Margin=new Thickness(0);
				windowGrid.UpdateLayout();
				
				double scale=(double)Tag;
				ScaleTransform scaling=new ScaleTransform(scale,scale,0,0);
				windowGrid.RenderTransform=scaling;
				// ActualWidth still holds the old value here, because no layout pass runs in
				// between. At 1000x800 with scale 1.25, Width becomes 800 and Height 640, and the
				// margin is -200 left and -160 top.
				windowGrid.Width=windowGrid.ActualWidth/scale;
				windowGrid.Height=windowGrid.ActualHeight/scale;
				windowGrid.Margin=new Thickness(-(windowGrid.ActualWidth-windowGrid.Width),-(windowGrid.ActualHeight-windowGrid.Height),0,0);
			}
		}
		
		/// <summary>
		/// Stretches the page below a 42-unit top strip, adds it to windowGrid over the hidden
		/// contentGrid, and shows the title only when it is not empty.
		/// </summary>
		public void showPage(UserControl page,string title)
		{
			if(page!=null)
			{
				currentWSF=page;
				currentWSF.HorizontalAlignment=HorizontalAlignment.Stretch;
				currentWSF.VerticalAlignment=VerticalAlignment.Stretch;
				currentWSF.Margin=new Thickness(0,42,0,0);
				currentWSF.Height=double.NaN;
				currentWSF.Width=double.NaN;
				contentGrid.Visibility=Visibility.Hidden;
				windowGrid.Children.Add(currentWSF);
				if(title!=null && title!="")
				{
					lblConnectedDevice.Content=title;
				}
			}
		}
		
		//LauncherInterface
		
		public Dictionary<string,string> getData()
		{
			// Returns the live dictionary, so plugins see later changes and can modify it
			// directly.
			return launcherData;
		}
		
		/// <summary>
		/// An empty value deletes the key; any other value replaces it. Removing a missing key is
		/// harmless, because Dictionary.Remove then returns false.
		/// </summary>
		public void setData(string key,string value)
		{
			if(value=="")
			{
				launcherData.Remove(key);
			}
			else
			{
				launcherData.Remove(key);
				launcherData.Add(key,value);
			}
		}
		
		public void addMainMenuItem(string key,string text)
		{
			// Duplicates are allowed and insertion order is kept in the menu.
			mainMenuItems.Add(new KeyValuePair<string, string>(key,text));
		}
		
		public void removeMainMenuItem(string key)
		{
			// Only the first matching pair is removed. The break exits the loop right after
			// Remove, so the enumerator never steps over the changed list, which would throw.
			try{
				foreach(KeyValuePair<string, string> pair in mainMenuItems)
				{
					if(pair.Key==key)
					{
						mainMenuItems.Remove(pair);
						break;
					}
				}
			}catch{
				//ignore
			}
		}
		
		//LauncherToolInterface
		
		public void addToolMenuItem(string key,string text)
		{
			toolMenuItems.Add(new KeyValuePair<string, string>(key,text));
		}
		
		public void removeToolMenuItem(string key)
		{
			try{
				foreach(KeyValuePair<string, string> pair in toolMenuItems)
				{
					if(pair.Key==key)
					{
						toolMenuItems.Remove(pair);
						break;
					}
				}
			}catch{
				//ignore
			}
		}
		
		//LauncherInterface and LauncherToolInterface
		
		public Window getMainWindow()
		{
			return parentWindow;
		}
		
		public void preventClose(string hint)
		{
			// While set, any attempt to close shows this text and cancels the close.
			noCloseHint=hint;
		}
		
		public void queryClose(string question)
		{
			// While set, closing asks this question and goes ahead only on OK.
			noCloseQuestion=question;
		}
		
		public void allowClose()
		{
			noCloseHint=null;
			noCloseQuestion=null;
		}
		
		private void OnClosing(object sender,System.ComponentModel.CancelEventArgs e)
		{
			// Both checks can run. The hint cancels the close, and the question is still asked
			// afterwards, but an OK there does not undo the cancel. The hint is shown without
			// blocking, while the question is modal.
			if(noCloseHint!=null)
			{
				HintWindow hw=new HintWindow();
               	hw.Owner=getMainWindow();
               	hw.Content=noCloseHint;
               	hw.Header=getMainWindow().Title;
           		hw.Show();
				e.Cancel=true;
			}
			if(noCloseQuestion!=null)
			{
				QuestionWindow qw=new QuestionWindow();
               	qw.Owner=getMainWindow();
               	qw.Content=noCloseQuestion;
               	qw.Header=getMainWindow().Title;
           		qw.ShowDialog();
           		if(!qw.WasOK)
           			e.Cancel=true;
			}
		}
		
		/// <summary>
		/// Reads the first 2048 bytes of the file. The 32-bit value at offset 60 gives the PE
		/// header position, and 8 bytes after it lies the linker timestamp in seconds since 1970
		/// UTC. Only whole hours of the local offset are added, so +05:30 adds 5 hours.
		/// </summary>
		public DateTime getBuildDate(Assembly assembly)
		{
	        string filePath = assembly.Location;
	        const int c_PeHeaderOffset = 60;
	        const int c_LinkerTimestampOffset = 8;
	        byte[] b = new byte[2048];
	        Stream s = null;

	        try {
	            s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
	            s.Read(b, 0, 2048);
	        } finally {
	            if (s != null) {
	                s.Close();
	            }
	        }
	        int i = BitConverter.ToInt32(b, c_PeHeaderOffset);
	        int secondsSince1970 = BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
	        DateTime d = new DateTime(1970, 1, 1, 0, 0, 0);
	        d = d.AddSeconds(secondsSince1970);
            d = d.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(d).Hours);
	        return d;
	    }
	    
		private void showComState(int state)
		{
			// Works only on a change of state. The old toast is closed first, and a new one is
			// created for any state other than hidden.
			if(comportState!=state)
			{
				try
				{
					if(comportStateHint!=null)
					{
						try{comportStateHint.Close();}catch{}
						comportStateHint=null;
					}
					if(state!=STATE_HIDDEN)
					{
						switch(state)
						{
							case STATE_NOINTERFACE:
								comportStateHint=new MessageToast((string)FindResource("CONNECTION_HINT_NOINTERFACE"),getMainWindow(),Colors.Gray,false);
								break;
							case STATE_INTERFACEBUSY:
								comportStateHint=new MessageToast((string)FindResource("CONNECTION_HINT_DEVICEBUSY"),getMainWindow(),Colors.Gray,false);
								break;
							case STATE_NO_DEVICE:
								comportStateHint=new MessageToast((string)FindResource("CONNECTION_HINT_NODEVICE"),getMainWindow(),Colors.Gray,false);
								break;
							default:break;
						}
						// For a value that is none of the constants, comportStateHint is still
						// null here. Show then throws, the catch runs, and comportState stays
						// unchanged, so the same request is tried again next time.
						comportStateHint.Show();
					}
					comportState = state;
				}
				catch{
					// On any failure the toast is dropped and the state is not recorded.
					if(comportStateHint!=null)
					{
						try{comportStateHint.Close();}catch{}
						comportStateHint=null;
					}
				}
			}
		}

	}
}
