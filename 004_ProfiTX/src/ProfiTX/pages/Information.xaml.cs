namespace ProfiTX.pages
{
    using System;
    using System.IO;
    using System.Windows.Controls;

    public partial class Information : UserControl
    {
        public Information()
        {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);
            // Subscribes to the static page switch, so InformationPage must set pageSwitch before
            // this control is built.
            InformationPage.pageSwitch.PageChanged += new System.EventHandler<PageSwitchEventArgs>(this.OnPageSwitch);
        }

        private void OnPageSwitch(object sender, PageSwitchEventArgs args)
        {
            if (args.page == this)
            {
                this.ShowDeviceInfo();
            }
        }

        /// <summary>
        /// DEVICE.INI at the drive root, one value a line: device name, firmware version ("x.yy"),
        /// RF module version ("x.yy", "-" for none) and serial number. The transmitter writes it
        /// anew after a firmware update deletes it. The versions and the serial are cleared first,
        /// so a missing or short file leaves them empty.
        /// </summary>
        private void ShowDeviceInfo()
        {
            ProfiTXInterface.firmwareVersion = "";
            ProfiTXInterface.hfVersion = "";
            ProfiTXInterface.serialNumber = "";
            device.Content = software.Content = hf.Content = serial.Content = "";
            string ini = Path.Combine(ProfiTXInterface.rootDrive, "DEVICE.INI");
            if (Directory.Exists(ProfiTXInterface.rootDrive) && File.Exists(ini))
            {
                try
                {
                    String[] lines = File.ReadAllLines(ini);
                    if (lines.Length >= 2)
                    {
                        device.Content = lines[0].Trim();
                        software.Content = ProfiTXInterface.firmwareVersion = lines[1].Trim();
                    }
                    if (lines.Length >= 4)
                    {
                        hf.Content = ProfiTXInterface.hfVersion = lines[2].Trim();
                        serial.Content = ProfiTXInterface.serialNumber = lines[3].Trim();
                    }
                }
                catch
                {
                }
            }
        }
    }
}
