/*
 * Mirrors a shorter 25-byte setup layout that matches SetupMessage's widths and order for the
 * first 14 bytes, then continues with the Upm and UpmMax groups and dummy. It leaves out
 * threshold_Imax and the StromOpt and Ladung groups. Decoding and encoding walk the fields in one
 * order and getSize sums their widths, so a field change has to be made in the field list,
 * getSize, fromBuffer, getBuffer, the copy constructor and Equals alike. It declares no static
 * byte fields of its own.
 */
using System;
using System.Collections.Generic;

namespace CurrentSensor.communication
{
    public class SetupMessageCellOnly
    {
        private const int UInt8Size = 1;
        private const int Int16Size = 2;

        public int size;
        public int version;

        public int ID_UminZelle;
        public int sel_UminZelle; // unit: 0 = 0,1V / 1 = 0,01V
        public int threshold_LipoAlarm; // in 0.01V

        public int threshold_Capacity; // camacity alarm of battery in %

        public int sel_AkkuType; // TYP0_NiCd 0, TYP1_LiPo 1

        public int ID_UAkku;
        public int sel_UAkku; // unit: 0 = 0,1V / 1 = 0,01V

        /// <summary>
        /// ID_Strom and sel_Strom end at offset 13, the last place where this layout and
        /// SetupMessage agree. From offset 14 on, the fields differ, so a buffer of one type does
        /// not decode correctly as the other.
        /// </summary>
        public int ID_Strom;
        public int sel_Strom; // unit: 0 = 0,1A / 1 = 0,01A

        /// <summary>
        /// Here the Upm group starts at offset 14, against 28 in SetupMessage: ID_Upm is at 14,
        /// sel_Upm at 15, and the three 16-bit values at 16, 18 and 20.
        /// </summary>
        public int ID_Upm;
        public int sel_Upm; // unit: 0 = 1 Ump / 1 = 1/10 Umd / 2 = 1/100 Umd
        public int value_ImpUmd;
        public int value_GearReduction;
        public int threshold_Upm;

        /// <summary>
        /// ID_UpmMax at 22, el_UpmMax at 23 and dummy at 24 close the 25-byte layout.
        /// </summary>
        public int ID_UpmMax;
        public int el_UpmMax; // unit: 0 = rpm / 1 = rpmd (rpm * 10) / 2 = rpmd (rpm * 100)

        public int dummy;

        public SetupMessageCellOnly()
        { }

        /// <summary>
        /// Accepts only an array of exactly 25 bytes, so a 39-byte SetupMessage buffer is rejected
        /// here.
        /// </summary>
        public SetupMessageCellOnly(byte[] buffer)
        {
            if (buffer.Length != getSize())
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");

            fromBuffer(buffer, 0);
        }

        /// <summary>
        /// Copies every field; all of them are ints, so the copy shares nothing with obj. A null
        /// obj throws.
        /// </summary>
        public SetupMessageCellOnly(SetupMessageCellOnly obj)
        {
            this.size = obj.size;
            this.version = obj.version;

            this.ID_UminZelle = obj.ID_UminZelle;
            this.sel_UminZelle = obj.sel_UminZelle;
            this.threshold_LipoAlarm = obj.threshold_LipoAlarm;

            this.threshold_Capacity = obj.threshold_Capacity;

            this.sel_AkkuType = obj.sel_AkkuType;

            this.ID_UAkku = obj.ID_UAkku;
            this.sel_UAkku = obj.sel_UAkku;

            this.ID_Strom = obj.ID_Strom;
            this.sel_Strom = obj.sel_Strom;

            this.ID_Upm = obj.ID_Upm;
            this.sel_Upm = obj.sel_Upm;
            this.value_ImpUmd = obj.value_ImpUmd;
            this.value_GearReduction = obj.value_GearReduction;
            this.threshold_Upm = obj.threshold_Upm;

            this.ID_UpmMax = obj.ID_UpmMax;
            this.el_UpmMax = obj.el_UpmMax;

            this.dummy = obj.dummy;
        }

        /// <summary>
        /// 13 one-byte fields plus 6 two-byte fields give 13 + 12 = 25 bytes. This sum must stay
        /// equal to what fromBuffer reads and what getBuffer writes.
        /// </summary>
        public static int getSize()
        {
            int fieldsSizes =
                UInt8Size +
                UInt8Size +

                UInt8Size +
                UInt8Size +
                Int16Size +

                Int16Size +

                Int16Size +

                UInt8Size +
                UInt8Size +

                UInt8Size +
                UInt8Size +

                UInt8Size +
                UInt8Size +
                Int16Size +
                Int16Size +
                Int16Size +

                UInt8Size +
                UInt8Size +

                UInt8Size
                ;

            return fieldsSizes;
        }

        /// <summary>
        /// Decodes from position using a local cursor and leaves the caller's variable unchanged;
        /// once the bounds check passes, all 19 fields are replaced.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            // Passes when position + 25 is no more than the buffer length; for example, position 0
            // with a 39-byte buffer passes, and only the first 25 bytes are read.
            if (position + getSize() > buffer.Length)
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");

            size = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            version = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            ID_UminZelle = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            sel_UminZelle = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            threshold_LipoAlarm = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            threshold_Capacity = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            // Two bytes at offsets 8-9, the same place and width as in SetupMessage.
            sel_AkkuType = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            ID_UAkku = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            sel_UAkku = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            ID_Strom = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            sel_Strom = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            // After sel_Strom the cursor stands at position + 14, where this layout puts ID_Upm
            // rather than a 16-bit threshold.
            ID_Upm = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            sel_Upm = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            value_ImpUmd = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            value_GearReduction = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            threshold_Upm = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            ID_UpmMax = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            el_UpmMax = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            dummy = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;
        }

        /// <summary>
        /// Writes the same fields in the same order and widths as fromBuffer, so the output decodes
        /// back to the same values when each value fits its width.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt8(size));
            buffer.AddRange(NumberConvert.toBufferUInt8(version));

            buffer.AddRange(NumberConvert.toBufferUInt8(ID_UminZelle));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_UminZelle));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_LipoAlarm));

            buffer.AddRange(NumberConvert.toBufferInt16(threshold_Capacity));

            buffer.AddRange(NumberConvert.toBufferInt16(sel_AkkuType));

            buffer.AddRange(NumberConvert.toBufferUInt8(ID_UAkku));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_UAkku));

            buffer.AddRange(NumberConvert.toBufferUInt8(ID_Strom));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_Strom));

            buffer.AddRange(NumberConvert.toBufferUInt8(ID_Upm));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_Upm));
            buffer.AddRange(NumberConvert.toBufferInt16(value_ImpUmd));
            buffer.AddRange(NumberConvert.toBufferInt16(value_GearReduction));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_Upm));

            buffer.AddRange(NumberConvert.toBufferUInt8(ID_UpmMax));
            buffer.AddRange(NumberConvert.toBufferUInt8(el_UpmMax));

            buffer.AddRange(NumberConvert.toBufferUInt8(dummy));

            return buffer.ToArray();
        }

        /// <summary>
        /// Overloads object.Equals for this type only. It compares all 19 fields with short-circuit
        /// &amp;&amp; and stops at the first mismatch; a null obj throws.
        /// </summary>
        public bool Equals(SetupMessageCellOnly obj)
        {
            if (this.size.Equals(obj.size) &&
                this.version.Equals(obj.version) &&

                this.ID_UminZelle.Equals(obj.ID_UminZelle) &&
                this.sel_UminZelle.Equals(obj.sel_UminZelle) &&
                this.threshold_LipoAlarm.Equals(obj.threshold_LipoAlarm) &&

                this.threshold_Capacity.Equals(obj.threshold_Capacity) &&

                this.sel_AkkuType.Equals(obj.sel_AkkuType) &&

                this.ID_UAkku.Equals(obj.ID_UAkku) &&
                this.sel_UAkku.Equals(obj.sel_UAkku) &&

                this.ID_Strom.Equals(obj.ID_Strom) &&
                this.sel_Strom.Equals(obj.sel_Strom) &&

                this.ID_Upm.Equals(obj.ID_Upm) &&
                this.sel_Upm.Equals(obj.sel_Upm) &&
                this.value_ImpUmd.Equals(obj.value_ImpUmd) &&
                this.value_GearReduction.Equals(obj.value_GearReduction) &&
                this.threshold_Upm.Equals(obj.threshold_Upm) &&

                this.ID_UpmMax.Equals(obj.ID_UpmMax) &&
                this.el_UpmMax.Equals(obj.el_UpmMax) &&

                this.dummy.Equals(obj.dummy)
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
