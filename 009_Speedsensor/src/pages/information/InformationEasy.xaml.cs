/*
 * Shows the sensor's name, software version and six status readings (current and maximum speed,
 * height and vario). The page subscribes to the Device singleton's events when it is built. The
 * version handler unsubscribes after its first call, and the status handler reformats all six
 * labels on every update. getStatusValueString adds a unit chosen from the reading's class, or
 * shows "-" for an unsupported field. InformationPage builds this page at once and stores the page
 * switcher in a static field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using Speedsensor.util;
using Speedsensor.communication;
using Speedsensor.component;

namespace Speedsensor.pages.information {
    public partial class InformationEasy: UserControl {

		public InformationEasy () {
			InitializeComponent ();
			
			this.Resources.MergedDictionaries.Add(SpeedsensorInterface.dict);
			
			device.Content = "True Airspeed Sensor";
			
			// Both handlers marshal to the Dispatcher before touching labels.
			Device.getInstance().VersionInformationAvailable += OnVersionInformationAvailable;
			Device.getInstance().StatusInformationAvailable += OnStatusAvailable;
		}
		
		private void OnVersionInformationAvailable(object sender, EventArgs e) {
			// Unsubscribing makes this a one-shot update of the version label.
			Device.getInstance().VersionInformationAvailable -= OnVersionInformationAvailable;
			
			this.Dispatcher.BeginInvoke(new Action(() => {
                software.Content = Device.getInstance().version;
            }));
		}

		/// <summary>
		/// The low four bits of msb_class pick the unit: 4 is km/h, 8 is m, 3 is m/s, and anything
		/// else gets no unit. For example, 12.5 with class 0x14 gives "12.5 km/h".
		/// </summary>
		private string getStatusValueString (MSBSettings msbdata, double value) {
            String rep = "";
            // not supported data field
            if (msbdata.data != -32768) {
                rep = value.ToString();
                switch (msbdata.msb_class&0xf) {
                    case 4:
                        rep += " km/h";
                        break;
                    case 8: 
                        rep += " m";
                        break;
                    case 3: 
                        rep += " m/s";
                        break;
                }
            } else {
                rep = "-";
            }
            return rep;
        }
        
        private void OnStatusAvailable (object sender, EventArgs e) {
            this.Dispatcher.BeginInvoke(new Action(() => {
                // A null status leaves the labels as they were.
                Device.StatusData status = Device.getInstance().statusData;
                if (status != null) {
                    speed_current.Content = getStatusValueString (status.data.speed, status.speed);
                    speed_max.Content = getStatusValueString (status.data.speed_max, status.speed_max);
                    
                    // The settings field is spelled hight and pairs with the height value.
                    height_current.Content = getStatusValueString (status.data.hight, status.height);
                    height_max.Content = getStatusValueString (status.data.hight_max, status.height_max);
                    
                    vario_current.Content = getStatusValueString (status.data.vario, status.vario);
                    vario_max.Content = getStatusValueString (status.data.vario_max, status.vario_max);
                }
            }));
        }
        
        private void btnResetToDefaults_Click(object sender, RoutedEventArgs e) {
            System.Threading.Thread.Sleep (300);
        }
    }
    
    public class InformationPage: PageInterface {
    	/// <summary>
    	/// Each new InformationPage overwrites this shared field.
    	/// </summary>
    	public static PageSwitchInterface pageSwitch;

    	private InformationEasy easy;
    	
    	public InformationPage (PageSwitchInterface pageSwitch) {
    		InformationPage.pageSwitch = pageSwitch;

            // Built eagerly, so its Device subscriptions are active from construction, whereas
            // FirmwareUpdatePage builds its page lazily.
            easy = new InformationEasy ();

    	}

		public string getName() {return StringResource.getResourceString ("PAGE_INFO");}
		public UserControl getEasyPage () {return easy;}
		public UserControl getExpertPage () {return null;}
		public UserControl getSidebar () {return null;}
    }
}
