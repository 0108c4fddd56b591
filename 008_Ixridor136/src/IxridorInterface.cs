/*
 * Plugs an Ixridor device handler into the launcher. handleDevice accepts devices whose name
 * starts with "WS", opens their port and checks the version. It then loads localized strings and a
 * XAML dictionary, preferring files in a per-version config folder over embedded resources, and
 * records launcher settings in static fields. getWindow lazily builds one IxridorFrame and
 * subscribes to connection changes. On disconnect, OnConnectionChanged resets the shared statics,
 * disposes the device, message and string state, and raises Finished. All state lives in statics,
 * so every instance shares it.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Windows;
using Launcher.Device;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.communication.messages;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6{
	[Serializable()]
	public class IxridorInterface : HandlerInterface, HandlerResultInterface{
		
		public event EventHandler Finished;
		
		public static DeviceInterface device;
		public static LauncherInterface launcher;
		public static IxridorFrame window;
		
		public static bool rcInputEnabled = false;
		public static bool statusUpdatePaused = false;
		public static string userDataPath = "";
		public static ResourceDictionary dict = null;
		public static bool msbClashDetected = false;
		public static double scale = 1;
		public static bool touchInput = false;
		
		
		public IxridorInterface(){
			// Handles assemblies that normal probing cannot find by loading the bytes of an
			// embedded manifest resource whose name ends in "<simple name>.dll". Returning null
			// lets resolution fail as usual. Each constructor call adds one more handler.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler((sender, args) => {
				Assembly current = null;
				var resourceName = new AssemblyName(args.Name).Name + ".dll";
				var resource = Array.Find(GetType().Assembly.GetManifestResourceNames(), element => element.EndsWith(resourceName));
				if(resource != null){
					using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)){
						Byte[] assemblyData = new Byte[stream.Length];
						stream.Read(assemblyData, 0, assemblyData.Length);
						current = Assembly.Load(assemblyData);
					}
				}
				return current;
			});
		}
		
		public HandlerResultInterface handleDevice(LauncherInterface launcher, DeviceInterface device){
			if(device.name.StartsWith("WS")){
				IxridorDevice.getInstance().open(device.port);
				
				// A rejected version returns null, the same result as a device whose name lacks
				// the "WS" prefix.
				if(!Version.acceptsDevice()){
					return null;
				}
				
				UITool.setAssemblyName();
				// Per-version config folder, e.g. version 1.3.6 gives
				// "<app_dir>\ixridor\1.3.6\". Text and dictionary files found here override the
				// built-in ones for the current locale.
				String ixridorConfig = Path.Combine(launcher.getData()["app_dir"], "ixridor\\"+Version.VERSION_INFO_SOFTWARE_MAJOR+"."+Version.VERSION_INFO_SOFTWARE_MINOR+"."+Version.VERSION_INFO_SOFTWARE_PATCH+"\\");
				String locale = launcher.getData()["locale"];
				String pathStringResource = Path.Combine(ixridorConfig, locale+".xml");
				if(File.Exists(pathStringResource)){ // use from ixridor dir
					StringResource.loadFromString(File.ReadAllText(pathStringResource));
				}else{ // default from resources
					StringResource.loadFromResource(locale);
				}
				
				dict = new ResourceDictionary();
				String pathDictResource = Path.Combine(ixridorConfig, locale+".xaml");
				if(File.Exists(pathDictResource)){ // use from ixridor dir
					dict.Source = new Uri(pathDictResource);
				}else{ // default from resources
					dict.Source = UITool.getResourceURI("res\\lang\\"+locale+".xaml");
				}
				
				// touchInput is only ever set to true here; a missing key or any other value
				// leaves its previous value.
				if(launcher.getData().ContainsKey("touch_input") && launcher.getData()["touch_input"] == "true"){
					touchInput = true;
				}
				
				MessageFactory.getInstance().load(ResourceManager.getStringResource("res/ixridormessages.xml"));
				IxridorInterface.launcher = launcher;
				IxridorInterface.device = device;
				userDataPath = Path.Combine(launcher.getData()["user_data_dir"], "Ixridor\\");
				Directory.CreateDirectory(userDataPath);
				scale = Convert.ToDouble(launcher.getData()["scale"])/100;
				return this;
			}
			return null;
			
		}
		
		public bool showMainMenuItems(){
			// Main-menu items are hidden until a window exists and while its startup assistant is
			// active.
			return window != null && window.startupAssistant == null;
		}
		
		public System.Windows.Controls.UserControl getWindow(){
			if(window == null){
				// Subscribing only when a new frame is built keeps one handler per window
				// lifetime, because disconnect clears window.
				IxridorDevice.getInstance().ConnectionStateChanged += OnConnectionChanged;
				msbClashDetected = false;
				window = new IxridorFrame();
				window.connect();
			}
			return window;
		}
		
		public string getDeviceName(){
			return "IXRIDOR "+Version.VERSION_INFO_SOFTWARE_MAJOR+"."+Version.VERSION_INFO_SOFTWARE_MINOR+"."+Version.VERSION_INFO_SOFTWARE_PATCH;
		}
		
		private void OnConnectionChanged(object sender, EventArgs args){
			// Connect notifications are ignored; only a lost connection tears the session down.
			if(!IxridorDevice.getInstance().connected()){
				device = null;
				window = null;
				rcInputEnabled = false;
				statusUpdatePaused = false;
				IxridorDevice.dispose();
				MessageFactory.dispose();
				StringResource.clear();
				if(Finished != null){
					Finished(this, EventArgs.Empty);
				}
				// Dropping all subscribers means a later disconnect does not notify the same
				// listeners again.
				Finished = null;
			}
		}
	}
	
	
}
