/*
 * Loads a model file from disk or a byte buffer, checks its stored CRC, and exposes the model name
 * and the fixed-width text slots for mixers, controls, control mixers, timers and sensors as
 * editable strings. Both constructors call init, which picks the layout version from the data
 * length, verifies the checksum and decodes every text field; valid is set only when all of that
 * succeeds. save writes the strings back into the same byte array at the same offsets, recomputes
 * the CRC over the bytes in front of it and writes the whole array to the stored file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ProfiTX.util
{
    public class ProfiTXModelfile
    {
        public int modelID = 0;
        public int version = 0;
        /// <summary>
        /// Set true only at the end of init after a matching CRC; save returns without doing
        /// anything while it is false.
        /// </summary>
        public bool valid = false;
        public bool hfcheckdisabled = false;

        public int modelType = 0;
        public string modelName;
        
        private const int MODELNAME_OFFSET = 2;
        private const int MODELNAME_LENGTH = 18; 
        /// <summary>
        /// The array offsets are instance fields rather than const because init moves them for
        /// version 3 data. Slot i starts at OFFSET + i * SPACE and TEXT_LENGTH bytes are used from
        /// there, e.g. mixer 2 of a version 1 or 2 file starts at 389 + 2 * 36 = 461 and of a
        /// version 3 file at 484 + 72 = 556.
        /// </summary>
        private int MIXERNAMES_OFFSET = 389;
        private const int MIXERNAMES_COUNT = 7;
        private const int MIXERNAMES_SPACE = 36;
        private int CONTROL_OFFSET = 773;
        private const int CONTROL_COUNT = 15;
        private const int CONTROL_SPACE = 12;
        private int CONTROLMIXER_OFFSET = 953;
        private const int CONTROLMIXER_COUNT = 4;
        private const int CONTROLMIXER_SPACE = 12;
        private int TIMER_OFFSET = 1001;
        private const int TIMER_COUNT = 3;
        private const int TIMER_SPACE = 12;
        private int SENSORNAME_OFFSET = 1037;
        private const int SENSORNAME_COUNT = 16;
        private const int SENSORNAME_SPACE = 12;

        /// <summary>
        /// Every array slot is 12 bytes of text; with the 36-byte mixer spacing the remaining bytes
        /// of each mixer record are never read or written.
        /// </summary>
        private const int TEXT_LENGTH = 12;

        public string[] sensorname = new string[SENSORNAME_COUNT];
        public string[] mixername = new string[MIXERNAMES_COUNT];
        public string[] controller = new string[CONTROL_COUNT];
        public string[] controllerMixer = new string[CONTROLMIXER_COUNT];
        public string[] timername = new string[TIMER_COUNT];

        /// <summary>
        /// The transmitter and its update packages store texts as ANSI (code page 1252), one byte
        /// a character.
        /// </summary>
        internal static readonly Encoding ANSI = ansiEncoding();
        private string filename;
        private byte[] modelData;
        /// <summary>
        /// Index of the two stored checksum bytes, low byte first; the CRC is computed over bytes 0
        /// to offsetCRC - 1.
        /// </summary>
        private int offsetCRC;
        
        public ProfiTXModelfile(string filename)
        {
            this.filename = filename;
            // The whole file is held in memory; save edits this array in place and writes it back.
            this.modelData = File.ReadAllBytes(filename);
            init();
        }
        
        public ProfiTXModelfile(byte[] buffer)
        {
            this.filename = "from buffer";
            this.modelData = buffer;
            init();
        }

        private void init()
        {
            // The length selects the layout: under 1522 bytes the data is rejected with valid left
            // false; 1522 to 1535 bytes is version 1 and exactly 1536 is version 2, both with the
            // CRC in the last two bytes; anything longer is version 3 with the CRC at 1536 + 158 =
            // 1694 and shifted text offsets.
            if (modelData.Length < 1536 - 14)
            {
                return;
            }
            else if (modelData.Length < 1536)
            {
                version = 1;
                offsetCRC = modelData.Length - 2;
            }
            else if (modelData.Length == 1536)
            {
                version = 2;
                offsetCRC = modelData.Length - 2;
            }
            else if (modelData.Length > 1536)
            {
                version = 3;
                offsetCRC = 1536 + 158;
                MIXERNAMES_OFFSET = 484;
                CONTROL_OFFSET = 934;
                CONTROLMIXER_OFFSET = 1114;
                TIMER_OFFSET = 1162;
                SENSORNAME_OFFSET = 1198;
            }
            // On a mismatch init returns early, so valid stays false and the name and text arrays
            // stay null.
            ushort calculatedCRC = this.calculateCRC(offsetCRC);
            byte crc1 = (byte)(calculatedCRC & 0xFF);
            byte crc2 = (byte)(calculatedCRC >> 8);
            byte savedCRC1 = modelData[offsetCRC];
            byte savedCRC2 = modelData[offsetCRC + 1];
            if (crc1 != savedCRC1 || crc2 != savedCRC2)
                return;

            this.modelType = modelData[1];
            this.modelID = modelData[95];

            byte[] modelNameData = this.modelData.Skip(MODELNAME_OFFSET).Take(MODELNAME_LENGTH).ToArray();
            // A 0xFF in the last model name byte is recorded in hfcheckdisabled and replaced by a
            // space before decoding, so it never reaches modelName; save puts the 0xFF back.
            if (modelNameData[modelNameData.Length - 1] == 0xFF)
            {
                hfcheckdisabled = true;
                modelNameData[modelNameData.Length - 1] = 0x20;
            }
            this.modelName = byteArrayToString(modelNameData);

            for (int i = 0; i < MIXERNAMES_COUNT; i++)
            {
                byte[] mixerNameData = this.modelData.Skip(MIXERNAMES_OFFSET + i * MIXERNAMES_SPACE).Take(TEXT_LENGTH).ToArray();
                this.mixername[i] = byteArrayToString(mixerNameData);
            }

            for (int i = 0; i < CONTROL_COUNT; i++)
            {
                byte[] controllerData = this.modelData.Skip(CONTROL_OFFSET + i * CONTROL_SPACE).Take(TEXT_LENGTH).ToArray();
                this.controller[i] = byteArrayToString(controllerData);
            }

            for (int i = 0; i < CONTROLMIXER_COUNT; i++)
            {
                byte[] controllerMixerData = this.modelData.Skip(CONTROLMIXER_OFFSET + i * CONTROLMIXER_SPACE).Take(TEXT_LENGTH).ToArray();
                this.controllerMixer[i] = byteArrayToString(controllerMixerData);
            }

            for (int i = 0; i < TIMER_COUNT; i++)
            {
                byte[] timerData = this.modelData.Skip(TIMER_OFFSET + i * TIMER_SPACE).Take(TEXT_LENGTH).ToArray();
                this.timername[i] = byteArrayToString(timerData);
            }

            for (int i = 0; i < SENSORNAME_COUNT; i++)
            {
                byte[] sensornameData = this.modelData.Skip(SENSORNAME_OFFSET + i * SENSORNAME_SPACE).Take(TEXT_LENGTH).ToArray();
                this.sensorname[i] = byteArrayToString(sensornameData);
            }

            valid = true;
        }
        
        public void save()
        {
            if (!valid)
                return;

            // All fields are written before the checksum is computed, so the stored CRC covers the
            // edited bytes.
            setStringTo(modelName, MODELNAME_LENGTH, MODELNAME_OFFSET);
            if (hfcheckdisabled)
                modelData[MODELNAME_OFFSET + MODELNAME_LENGTH - 1] = 0xFF;

            for (int i = 0; i < MIXERNAMES_COUNT; i++)
                setStringTo(mixername[i], TEXT_LENGTH, MIXERNAMES_OFFSET + i * MIXERNAMES_SPACE);

            for (int i = 0; i < CONTROL_COUNT; i++)
                setStringTo(controller[i], TEXT_LENGTH, CONTROL_OFFSET + i * CONTROL_SPACE);

            for (int i = 0; i < CONTROLMIXER_COUNT; i++)
                setStringTo(controllerMixer[i], TEXT_LENGTH, CONTROLMIXER_OFFSET + i * CONTROLMIXER_SPACE);

            for (int i = 0; i < TIMER_COUNT; i++)
                setStringTo(timername[i], TEXT_LENGTH, TIMER_OFFSET + i * TIMER_SPACE);

            for (int i = 0; i < SENSORNAME_COUNT; i++)
                setStringTo(sensorname[i], TEXT_LENGTH, SENSORNAME_OFFSET + i * SENSORNAME_SPACE);

            ushort calculatedCRC = this.calculateCRC(offsetCRC);
            byte crc1 = (byte)(calculatedCRC & 0xFF);
            byte crc2 = (byte)(calculatedCRC >> 8);
            modelData[offsetCRC] = crc1;
            modelData[offsetCRC + 1] = crc2;

            File.WriteAllBytes(filename, modelData);
        }

        private static Encoding ansiEncoding()
        {
            // On .NET Core and later, code page 1252 is only available after this provider is
            // registered; without it GetEncoding(1252) throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(1252);
        }

        private string byteArrayToString(byte[] data)
        {
            // Decodes as ANSI (code page 1252) and strips spaces, then NULs. A name made
            // only of padding becomes "".
            string text = ANSI.GetString(data).Trim();
            return text.Trim('\0');
        }

        /// <summary>
        /// Cuts the text to length characters, encodes one byte per character and pads with spaces
        /// (0x20), so "Heli" with length 12 becomes 4 letter bytes plus 8 spaces.
        /// </summary>
        private byte[] stringToByteArray(string text, int length)
        {
            if (text.Length > length)
                text = text.Substring(0, length);
            byte[] data = ANSI.GetBytes(text);
            if (data.Length < length)
            {
                List<byte> bytes = new List<byte>();
                bytes.AddRange(data);
                while (bytes.Count() < length)
                    bytes.Add(0x20);
                data = bytes.ToArray();
            }
            return data;
        }

        private void copyByteArray(byte[] insert, int position)
        {
            for (int i = 0; i < insert.Length; i++)
            {
                modelData[position + i] = insert[i];
            }
        }

        /// <summary>
        /// Overwrites exactly length bytes of modelData starting at position.
        /// </summary>
        private void setStringTo(string text, int length, int position)
        {
            byte[] data = stringToByteArray(text, length);
            this.copyByteArray(data, position);
        }

        /// <summary>
        /// Reverses the characters of a string; calculateCRC uses it to flip an 8-digit binary
        /// string.
        /// </summary>
        public static string Reverse(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Works on a copy of the first length bytes, reversing the bit order of each, e.g. 0x01
        /// becomes "00000001", then "10000000", i.e. 0x80, and 0x0F becomes 0xF0. The copy goes to
        /// CRC16 built with 0x1021 and 0xFFFF, so modelData itself is never changed here.
        /// </summary>
        private ushort calculateCRC(int length)
        {
            byte[] tempModelData = new byte[length];
            Buffer.BlockCopy(modelData, 0, tempModelData, 0, tempModelData.Length);

            for (int i = 0; i < tempModelData.Length; i++)
            {
                byte data = tempModelData[i];
                string binär = Convert.ToString(data, 2).PadLeft(8, '0');
                string reversed = Reverse(binär);
                byte reversedData = Convert.ToByte(reversed, 2);

                tempModelData[i] = reversedData;
            }

            CRC16 crc = new CRC16(0x1021, 0xFFFF);
            return crc.ComputeChecksum(tempModelData);
        }
    }
}
