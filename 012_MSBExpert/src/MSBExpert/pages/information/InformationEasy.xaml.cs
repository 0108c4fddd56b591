/*
 * Device information panel that shows placeholder text until the Device singleton reports version
 * information. It then fills in the version, the device type and a matching device image.
 */
using MSBExpert.communication;
using MSBExpert.util;
using System;
using System.Windows.Controls;

namespace MSBExpert.pages.information
{
    public partial class InformationEasy : UserControl
    {
        public InformationEasy()
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(MSBExpertInterface.dict);

            device.Content = "MSB Expert";
            software.Content = "unbekannt";

            Device.getInstance().VersionInformationAvailable += OnVersionInformationAvailable;
        }

        private void OnVersionInformationAvailable(object sender, EventArgs e)
        {
            // Unsubscribes on the first notification, so the panel is filled at most once.
            Device.getInstance().VersionInformationAvailable -= OnVersionInformationAvailable;
            // The update runs on the control's dispatcher, because WPF elements may only be
            // changed from the thread that owns them.
            this.Dispatcher.BeginInvoke(new Action(() => {
                software.Content = Device.getInstance().version;
                device.Content = "MSB Expert " + Device.getInstance().type;
                try
                {
                    // The image path is built from the device type; if loading throws, the image
                    // is cleared.
                    imgDevice.Source = ResourceManager.getImageResource("res\\smartcontrol" + Device.getInstance().type + "a.jpg");
                }
                catch
                {
                    imgDevice.Source = null;
                }
            }));
        }
    }
}
