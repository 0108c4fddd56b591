using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Runtime.CompilerServices;
using CurrentSensor.util;

namespace CurrentSensor.communication
{

    /**
     * \brief Main interface to communicate with the sensor device
     * 
     * For command protocol, there are always checking whether device is connected before communication with device. If device is
     * not connected, appropriate exceptions will be thrown. An EventHandler will be triggered right after device connection
     * state is changed.
     * @see Device::open(SerialPort)
     * @see Device::getInstance()
     * @see Device::ConnectionStateChanged
     * @see Device::close()
     */
    public class Device
    {
        /**
         * \brief Occurs when device connection ready or closed
         * @see Device::open(SerialPort)
         * @see Device::close()
         */
        public event EventHandler ConnectionStateChanged = null;
        /**
         * \brief Occurs when version information of device is read
         * 
         * @see Device::readVersion()
         * */
        public event EventHandler VersionInformationAvailable = null;
        /**
         * \brief Occurs when progress of firmware update is changed
         * */
        public event EventHandler FirmwareUpdate = null;

        /**
         * \brief Occurs when speed configuration is read
         * */
        public event EventHandler SystemConfigAvailable = null;

        /**
         * \brief Occurs when speed configuration is recognized to be chanted
         * */
        public event EventHandler SystemConfigChanged = null;

        /**
         * \brief version of device
         * */
        public string version = "";

        /**
         * \brief type of device, 'current' or 'cell'
         * */
        public string type = "";

        /**
         * \brief progress of firmware update
         * */
        public int firmwareUpdateProgress = 0;
        /**
         * \brief current configuration
         * */
        public object systemConfig = null;

        /// <summary>
        /// last received configuration
        /// </summary>
        public object systemConfigOrginal = null;

        private SerialPort port = null;
        private bool isconnected = false;
        

        private bool singleline = true;

        
        /* Device commands */
        byte SC_JUMP_BOOTLOADER = 0xF2;


        byte STX = 0x02;
        byte ETX = 0x03;
        byte ESC = 0x1b;
        static Device instance;

        private Device() {
        }

        /**
         * \brief to get instance of the device itself
         * 
         * this class handles the communication with devices as singleton
         * @see Device::close()
         * @see Device::dispose()
         * 
         * @return instance of the device itself
         * 
         * \sa Device::close()
         * \sa Device::dispose()
         * \sa Device::open(SerialPort)
         * */
        public static Device getInstance() {
            if (instance == null)
            {
                instance = new Device();
            }
            return instance;
        }

        /**
         * \brief to dispose the instance of device itself
         * 
         * call this method before exit the program
         * @see Device::close()
         * @see Device::getInstance()
        * 
        * \sa Device::close()
         * \sa Device::dispose()
         * \sa Device::open(SerialPort)
        */
        public static void dispose()
        {
            if (instance != null)
            {
                instance.close();
            }
            instance = null;
        }               

        /**
         * \brief open the connection of device with specific serial port
         * 
         * Open the serial port and start the communication
         * @param serialport The serial port to be opened
         * @return true for the serial port is open, or false for not
         * @see Device::close()
         * @see Device::ConnectionStateChanged
         * 
        * \sa Device::close()
         * \sa Device::open(SerialPort)
         * \sa Device::ConnectionStateChanged
        */
        public bool open(SerialPort serialport)
        {
            port = serialport;

            setTimeout(1500);
            isconnected = serialport.IsOpen;
            if (ConnectionStateChanged != null && serialport.IsOpen)
                ConnectionStateChanged(this, EventArgs.Empty);
            return serialport.IsOpen;
        }

        /// <summary>
        /// set connections timout
        /// </summary>
        /// <param name="timeout"></param>
        public void setTimeout(int timeout)
        {
            if (port != null)
            {
                port.ReadTimeout = timeout;
                port.WriteTimeout = timeout;
            }
        }

        /// <summary>
        /// get connections timeout
        /// </summary>
        /// <returns>timeout in milliseconds</returns>
        public int getTimeout()
        {
            return port.ReadTimeout;
        }

        /// <summary>
        /// Close the serial port and end the communication
        /// </summary>
        public void close()
        {
            this.isconnected = false;

            if (port != null)
            {
                try
                {
                    port.Close();
                }
                catch { };
                port = null;
                if (ConnectionStateChanged != null)
                    ConnectionStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns true if connection is open
        /// </summary>
        /// <returns></returns>
        public bool connected()
        {
            return isconnected;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        /// <summary>
        /// Reads the version information strig of the device: 'v[\r]SNPS AVxxx[\r]ok' .
        /// Xxx is the version string e.g. '2.1'
        /// </summary>
        /// <returns>string version the version string</returns>
        public String readVersion()
        {
            String version = "";
            try
            {
                byte[] b = new byte[100];                      

                /* Write version request to port */
                port.Write(Encoding.ASCII.GetBytes("v"), 0, 1);
                // The pause gives the device time to send its whole reply, because a single Read
                // returns only what has arrived so far and there is no end marker to wait for.
                Thread.Sleep(100);
                int n = port.Read(b,0,b.Length);
                if (n > 0) { 
                    version = Encoding.ASCII.GetString(b, 0, n);
                    if (version.StartsWith("v\rSNPS AV") && version.EndsWith("\rok"))
                    {
                        // The prefix and the trailing "\rok" are both cut off, so a reply of
                        // "v\rSNPS AV2.1\rok" leaves "2.1".
                        version = version.Substring("v\rSNPS AV".Length, version.Length - "v\rSNPS AV".Length - "\rok".Length);
                        this.version = version;
                        type = "current";
                        if (VersionInformationAvailable != null) { VersionInformationAvailable(this, EventArgs.Empty); }
                    }
                    else if (version.StartsWith("v\rSNCS AV") && version.EndsWith("\rok"))
                    {
                        version = version.Substring("v\rSNCS AV".Length, version.Length - "v\rSNCS AV".Length - "\rok".Length);
                        this.version = version;
                        type = "cell";
                        if (VersionInformationAvailable != null) { VersionInformationAvailable(this, EventArgs.Empty); }
                    }
                    else
                    {
                        // Any other reply counts as a failure, and the catch below then closes the
                        // connection.
                        throw new Exception("Unknown reply from sensor: '" + version +"'");
                    }
                } else {                    
                    throw new Exception("No reply from sensor");
                }
            }
            catch (Exception e)
            {
                // Failures are only logged and the port is closed. The caller gets back whatever
                // text was read, or an empty string.
                ErrorLogger.write(e, "Error while reading sensor version");
                this.close();
            }

            return version.ToString();
        }
        /// <summary>
        /// gets a specific configuration value
        /// </summary>
        /// <param name="attributeName">Name of the configuration item</param>
        /// <returns></returns>
        public Int64? getConfigValue(string attributeName)
        {
            // Returns null until a configuration has been read, loaded or reset.
            if (systemConfig != null)
            {
                return ReflectionHelper.getAttribute( attributeName, systemConfig);
            }
            return null;
        }

        /// <summary>
        /// reads the default configuration value
        /// </summary>
        /// <param name="attributeName">Name of the configuration item</param>
        /// <returns>default value</returns>
        public Int64? getConfigDefaultValue(string attributeName)
        {
            if (!ConfigurationDefaultValues.getDefaults().ContainsKey(attributeName))
            {
                return null;
            }

            return ConfigurationDefaultValues.getDefaults()[attributeName];
        }

        /// <summary>
        /// set a configuration value
        /// </summary>
        /// <param name="attributeName">Name of the configuration item</param>
        /// <param name="value">value</param>
        public void setConfigValue(string attributeName, Int64 value)
        {
            if (systemConfig != null)
            {
                // SystemConfigChanged fires only when a configuration object exists to change.
                ReflectionHelper.setAttribute(attributeName, value, systemConfig);
                if(this.SystemConfigChanged != null){
                    SystemConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool isSystemConfigChanged()
        {
            // Any type other than "current", including an empty one before readVersion, is treated
            // as a cell sensor. The casts then fail if systemConfig holds the other message class.
            if (type == "current")
            {
                SetupMessage sm = (SetupMessage)systemConfig;
                SetupMessage orginal = (SetupMessage)systemConfigOrginal;

                return !sm.Equals(orginal);
            }
            else
            {
                SetupMessageCellOnly sm = (SetupMessageCellOnly)systemConfig;
                SetupMessageCellOnly orginal = (SetupMessageCellOnly)systemConfigOrginal;

                return !sm.Equals(orginal);
            }
           
        }
        
        [MethodImpl(MethodImplOptions.Synchronized)]
        /// <summary>
        /// Sends the current configuration to the device
        /// </summary>
        public void sendConfiguration()
        {            
            try
            {
                List<byte> data = new List<byte>();
                // The command byte goes in front of the serialized settings. sendData then adds
                // the checksum and framing.
                data.Add(SetupMessage.SETUP_SAVE);
                if (type == "current")
                {
                    data.AddRange(((SetupMessage)systemConfig).getBuffer());
                }
                else
                {
                    data.AddRange(((SetupMessageCellOnly)systemConfig).getBuffer());

                }
               
                this.sendData(data.ToArray());                

                // The reply is read only so the exchange completes. Its content is not checked,
                // but readData throws if nothing arrives, and then the saved baseline is left
                // unchanged.
                byte[] reply = this.readData();
            if(type == "current")        {
               // The baseline is replaced by a copy only after a reply, so isSystemConfigChanged
               // compares against what the device accepted. Without the copy, later edits would
               // also change the baseline.
               systemConfigOrginal = new SetupMessage((SetupMessage)systemConfig);

            }else{
           systemConfigOrginal = new SetupMessageCellOnly((SetupMessageCellOnly)systemConfig);
            }
                if (SystemConfigChanged != null)
                {
                    SystemConfigChanged(this, EventArgs.Empty);
                }

            }
            catch (Exception e)
            {
                ErrorLogger.write(e, "Error while sending the sensor configuration");
                this.close();
            }
        }


        /// <summary>
        /// Reads the device configuration
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void readConfiguration()
        {
            try
            {
                byte[] data = new byte[1];
                data[0] = SetupMessage.SETUP_READ;
                
                this.sendData(data);


                data = this.readData();
                if (data == null || data.Length == 0)
                {
                    throw new Exception("No reply from sensor");
                }
                
                /* remove first byte */
                data = data.Skip(1).ToArray();

                if (type == "current")
                {
                    // Two separate objects are built so that edits to systemConfig leave the
                    // baseline for change detection untouched.
                    systemConfig = new SetupMessage(data);
                    systemConfigOrginal = new SetupMessage(data);
                }
                else
                {
                    systemConfig = new SetupMessageCellOnly(data);
                    systemConfigOrginal = new SetupMessageCellOnly(data);
                }

                if (SystemConfigAvailable != null)
                {
                    SystemConfigAvailable(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.write(e, "Error while reading the sensor configuration");
                this.close();
            }
        }


        /// <summary>
        /// Updates the firmeware of the speedsensor
        /// </summary>
        /// <param name="firmwareFileName"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void updateFirmware(string firmwareFileName)
        {
            // Flashing runs with a shorter timeout than the 1500 ms set in open, and this method
            // never restores it.
            this.setTimeout(500);

            string[] lines = System.IO.File.ReadAllLines(firmwareFileName);

            firmwareUpdateProgress = 0;
            // "p" is sent as raw text, not as a checksummed frame, and is followed by a pause
            // before the first line goes out.
            sendString("p");
            Thread.Sleep(100);
            int n = 0;
            foreach (string line in lines)
            {
                // Each line must be answered by one byte, 'G' or 'Z', before the next line is
                // sent. An exception stops the update partway through.
                sendString(line + "\n");
                byte result;
                try{
                    result = readByte();
                }catch{
                    throw new Exception("Error while flashing speedsensor, no reply!"); 
                }

                if (result != 'G' && result != 'Z')
                {                           
                    byte r1 = 255;                            
                    try{r1 =  readByte();}catch{}                            
                    // The second byte is appended as a number, not as a character. It stays 255 if
                    // it could not be read.
                    throw new Exception("Error while flashing speedsensor, result was: " + (char)result + r1);
                }

               
                n++;                
                // This is the percentage of lines sent, truncated. For example, with 3 lines the
                // values are 33, 66 and 100.
                firmwareUpdateProgress =  (int)((100.0 / lines.Length) * n);
                if (FirmwareUpdate != null) { FirmwareUpdate(this, EventArgs.Empty); }
            }
        }



        /// <summary>
        /// Resets the configuration to the default values
        /// </summary>
        public void resetConfiguration(bool fireEvents=true)
        {
            if (type == "current")
            {
                // Only systemConfig is replaced. The baseline stays as last read or sent, so the
                // defaults count as a change.
                systemConfig = CurrentSensor.util.ConfigHelper.getDefaultConfig();
            }
            else
            {
                systemConfig = CurrentSensor.util.ConfigHelper.getDefaultConfigCellOnly();
            }
            if (fireEvents)
            {
                if (SystemConfigAvailable != null)
                {
                    SystemConfigAvailable(this, EventArgs.Empty);
                }

                if (SystemConfigChanged != null)
                {
                    SystemConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// loads the configuration from a config file
        /// </summary>
        /// <param name="filename"></param>
        public void loadSystemConfigFromFile(string filename)
        {
            ConfigHelper ch = new ConfigHelper();
            // The file is read as the current sensor's SetupMessage and converted below for the cell sensor.
            SetupMessage s = ch.loadFromFile(filename);
            if(ch.errorKeysSetMissingDefault.Count != 0){
                showMissingDefaults();
            }
            if (type == "current")
            {
                systemConfig = s;
            }
            else
            {
                // The cell sensor takes the fields its smaller message holds.
                systemConfig = new SetupMessageCellOnly();
                copyFields(s, systemConfig);
            }

            if (SystemConfigAvailable != null)
            {
                SystemConfigAvailable(this, EventArgs.Empty);
            }

            if (SystemConfigChanged != null)
            {
                SystemConfigChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Saves the configuration to a config file
        /// </summary>
        /// <param name="filename"></param>
        public void saveSystemConfigToFile(string filename)
        {
            SetupMessage config = systemConfig as SetupMessage;
            if (config == null)
            {
                // The file always holds the full setup: the cell sensor's fields over the defaults.
                config = ConfigHelper.getDefaultConfig();
                copyFields(systemConfig, config);
            }
            ConfigHelper.saveToFile(filename, config, version, type);
        }

        // A method of its own, so that the import also runs where WPF does not load (the tests).
        private static void showMissingDefaults()
        {
            System.Windows.MessageBox.Show("Configuration default values missing!");
        }

        private static void copyFields(object from, object to)
        {
            foreach (KeyValuePair<string, long> field in ReflectionHelper.analyse("", from))
            {
                ReflectionHelper.setAttribute(field.Key, field.Value, to);
            }
        }



        /* COMMUNICATION METHODS  */

        

        /// <summary>
        /// Reads a data frame from the sensor, removes STX, ETX and escaping and checks the checksum
        /// </summary>

        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte[] readData(){


            byte[] data = readBytes();
                        
            // readBytes only stops on a read failure, usually a timeout, so a frame ends when the
            // line goes quiet for the timeout period.
            if(data == null || data.Length == 0)
                throw new Exception("no reply from sensor");

            List<byte> ldata = new List<byte>();
            
            /* device has STC and ETX at start and end */
            if (data[0] == STX  && data[data.Length-1] == ETX){
                data = data.Skip(1).Take(data.Length-2).ToArray();
                    
                /* Datenframe */
                for (int i = 0; i < data.Length; i++) {
                    byte b = data[i];
                    if (b == ESC){
                        // An escaped byte is sent as ESC followed by the value plus 0x20, and this
                        // reverses that. If ESC is the last byte, data[i] is read past the end and
                        // throws.
                        i++;
                        b = data[i];
                        ldata.Add((byte)(b - 0x20));                                                  
                    }else{
                        ldata.Add(b);
                    }                  
                }

                // The checksum is checked on the unescaped bytes, because that is where the sender
                // computed it. A bad frame is reported as null, the same as an empty one.
                if (!this.isChecksumOK(ldata.ToArray()))
                {    
                    ldata.Clear();                   
                }else{
                    /* remove crc byte */
                    ldata.RemoveAt(ldata.Count-1);
                }
            }
            if(ldata.Count > 0){
                return ldata.ToArray();
            }else{
                return null;
            }
            
        }

        /// <summary>
        /// send command byte to device
        /// </summary>
        public void sendCommandJumpToBootloader()
        {

            byte[] data = new byte[1];
            data[0] = SC_JUMP_BOOTLOADER;
            this.sendData(data);
        }


        /// <summary>
        /// Calculates and checks the checksum of data. Last byte in byte array has to be the checksum
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        private bool isChecksumOK(byte[] buffer)
        {
            byte checksum = 0;
            for (int i = 0; i < buffer.Length - 1; i++)
            {
                // The sum wraps modulo 256. For example, bytes 0x10 and 0xF5 add up to 0x05, and
                // XOR with 0xFF gives 0xFA.
                checksum += buffer[i];
            }
            checksum ^= 0xff;

            // An empty buffer makes this index -1 and throws.
            return (checksum == buffer[buffer.Length - 1]);
        }

        /// <summary>
        /// Sends the given data to the sensor calculates the xor checksum and escapes STC, ETX, ESC  bytes
        /// </summary>
        /// <param name="buffer"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void sendData(byte[] buffer)
        {
                              
            byte[] data = new byte[buffer.Length +1];
            byte checksum = 0;

            int i =0;
            foreach (byte b in buffer)
            {
                data[i] = b;
                // The checksum is added before escaping, so it is escaped like the data whenever
                // it equals STX, ETX or ESC.
                checksum += b;
                i++;
            }
            checksum ^= 0xff;
            data[data.Length - 1] = checksum;

            this.sendDataEscaped(data);
        }



        [MethodImpl(MethodImplOptions.Synchronized)]
        private void sendDataEscaped(byte[] buffer)
        {


            List<byte> ldata = new List<byte>();
            ldata.Add(STX);                     
            
            foreach (byte b in buffer)
            {
                if (b == STX || b == ETX || b == ESC)
                {
                    ldata.Add(ESC);
                    // Adding 0x20 maps 0x02, 0x03 and 0x1b to 0x22, 0x23 and 0x3b, so no framing
                    // byte appears inside the frame.
                    ldata.Add((byte)(b +  0x20));

                }
                else
                {
                    ldata.Add(b);
                }
            }

           
            ldata.Add(ETX);

            byte[] writeBuffer = ldata.ToArray();

            this.writeBytes(writeBuffer);          
        }

        public void sendString(String text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text);
            writeBytes(b);
        }
        /// <summary>
        /// This counts bytes written but not yet read back. In singleline mode every written byte
        /// is expected to come back as an echo.
        /// </summary>
        int singleline_count = 0;

        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte readByte()
        {
            byte b = 0x00;           

            //in singleline mode the echo must not readed here with readchar, intsead just read next response:
            while (singleline_count > 0)
            {
                int bb = port.ReadByte();
                if (bb != -1)
                {
                    singleline_count--;
                }
            }
            // Every ReadByte either returns a byte or throws TimeoutException. The -1 branch
            // covers only end of stream.
            int n = port.ReadByte();
            if (n != -1)
            {
                b = (byte)n;
            }
            else
            {
                throw new Exception("read failed");
            }

            return b;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private byte[] readBytes()
        {
            List<byte> lb = new List<byte>();
            
                try
                {
                    for (; ; )
                    {
                        lb.Add(this.readByte());
                    }
                }
                catch
                {
                }
            return lb.ToArray();
        }


        [MethodImpl(MethodImplOptions.Synchronized)]
        private void readBytes(byte[] data, int length)
        {
          
                try
                {
                    for (int i = 0; i < length; i++)
                    {
                        data[i] = this.readByte();
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }

        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void writeBytes(byte []data){
            if (singleline){
                // The echo count is raised by the full length even if some single-byte writes
                // below fail.
                singleline_count+= data.Length;
            }
            for (int i = 0; i < data.Length; i++)
            {
                try
                {
	                // Bytes go out one at a time, and a failed write is skipped without notice.
	                port.Write(data, i, 1);
                }
                catch{ }
            }
        }
       
    }
}
