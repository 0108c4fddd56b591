using System;

namespace Ixridor_Dispatcher.Communication
{
    /// <summary>
    /// Bytewise 8-bit CRC, shifting right with polynomial 0x8C and starting from 0; the state
    /// carries over between update calls.
    /// </summary>
    public class IButtonCRC
    {
        private byte crc = 0x00;

        /// <summary>
        /// Aktualisiert die CRC mit neuen Daten und liefert sie zurück
        /// </summary>
        /// <param name="ucData">byte</param>
        /// <returns>Die neue CRC</returns>
        public byte update(byte ucData)
        {
            // Folds the byte in, then runs eight shift steps, one per bit.
            crc = (byte)(crc ^ ucData);

            for (Byte uccount = 0; uccount < 8; uccount++)
            {
                if ((crc & 0x01) > 0)
                    crc = (byte)((crc >> 1) ^ 0x8c);
                else
                    crc = (byte)(crc >> 1);
            }

            return crc;
        }

        /// <summary>
        /// Aktualisiert die CRC mit neuen Daten und liefert sie zurück
        /// </summary>
        /// <param name="vaucBuffer">array of byte</param>
        /// <returns>Die neue CRC</returns>
        public byte update(byte[] vaucBuffer)
        {
            // Adds to the running CRC and does not reset it; use a new instance or the static
            // getCRC for a fresh sum.
            for (int i = 0; i < vaucBuffer.Length; i++)
            {
                this.update(vaucBuffer[i]);
            }

            return crc;
        }

        /// <summary>
        /// Aktualisiert die CRC mit neuen Daten und liefert sie zurück
        /// </summary>
        /// <param name="vaucBuffer">array of byte</param>
        /// <param name="vnBufferLength">Anzahl der Bytes, die berücksichtigt werden sollen</param>
        /// <returns>Die neue CRC</returns>
        public byte update(byte[] vaucBuffer, int vnBufferLength)
        {
            for (int i = 0; i < vnBufferLength; i++)
            {
                this.update(vaucBuffer[i]);
            }

            return crc;
        }

        /// <summary>
        /// Aktualisiert die CRC mit neuen Daten und liefert sie zurück
        /// </summary>
        /// <param name="vaucBuffer">array of byte</param>
        /// <param name="start">Anfang des Bereichs</param>
        /// <param name="count">Anzahl der Bytes, die berücksichtigt werden sollen</param>
        /// <returns>Die neue CRC</returns>
        public byte update(byte[] vaucBuffer, int start, int count)
        {
            // start plus count must stay within the array, or indexing throws.
            for (int i = 0; i < count; i++)
            {
                this.update(vaucBuffer[start + i]);
            }

            return crc;
        }

        public byte getCRC()
        {
            return crc;
        }

        /// <summary>
        /// Liefert die CRC eines Arrays
        /// </summary>
        /// <param name="vaucBuffer">Ein Array of byte</param>
        /// <returns>Die CRC</returns>
        public static byte getCRC(byte[] vaucBuffer)
        {
            // A new instance starts at 0, so the result depends only on the given bytes.
            IButtonCRC lclInitialize = new IButtonCRC();
            return lclInitialize.update(vaucBuffer);
        }

        /// <summary>
        /// Liefert die CRC eines Arrays
        /// </summary>
        /// <param name="vaucBuffer">Ein Array of byte</param>
        /// <param name="vnBufferLength">Durch has-Funktion zu berücksichtigende Anzahl Bytes</param>
        /// <returns>Die CRC</returns>
        public static byte getCRC(byte[] vaucBuffer, int vnBufferLength)
        {
            IButtonCRC lclInitialize = new IButtonCRC();
            return lclInitialize.update(vaucBuffer, vnBufferLength);
        }
    }
}
