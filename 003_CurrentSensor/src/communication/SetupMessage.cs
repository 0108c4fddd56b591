/*
 * Mirrors a device setup block as a fixed 39-byte layout of unsigned-byte and signed 16-bit
 * fields, with a constructor and fromBuffer to decode it and getBuffer to encode it. Decoding and
 * encoding walk the fields in the same order with the same widths, and getSize sums those widths.
 * Adding, removing or resizing a field therefore means editing the field list, getSize,
 * fromBuffer, getBuffer, the copy constructor and Equals together. SetupMessageCellOnly is a
 * shorter variant whose first 14 bytes have the same layout.
 */
using System;
using System.Collections.Generic;

namespace CurrentSensor.communication
{
    public class SetupMessage
    {
        private const int UInt8Size = 1;
        private const int Int16Size = 2;

        /// <summary>
        /// Public static fields rather than constants: they belong to the type, not to any message,
        /// and getBuffer and fromBuffer never put them into the bytes.
        /// </summary>
        public static byte SETUP_READ = 0x12;
        public static byte SETUP_SAVE = 0x14;

        /// <summary>
        /// size and version are ordinary fields. fromBuffer stores whatever bytes 0 and 1 hold and
        /// getBuffer writes them back unchanged, with no check against getSize().
        /// </summary>
        public int size;
        public int version;

        public int ID_UminZelle;
        public int sel_UminZelle; // unit: 0 = 0,1V / 1 = 0,01V
        /// <summary>
        /// Two bytes at offsets 4-5; going by its comment, 330 stands for 3.30 V.
        /// </summary>
        public int threshold_LipoAlarm; // in 0.01V

        public int threshold_Capacity; // camacity alarm of battery in %

        /// <summary>
        /// sel_AkkuType takes two bytes (offsets 8-9) even though its comment lists only 0 and 1,
        /// so narrowing it would shift every offset after it.
        /// </summary>
        public int sel_AkkuType; // TYP0_NiCd 0, TYP1_LiPo 1

        public int ID_UAkku;
        public int sel_UAkku; // unit: 0 = 0,1V / 1 = 0,01V

        public int ID_Strom;
        public int sel_Strom; // unit: 0 = 0,1A / 1 = 0,01A

        /// <summary>
        /// Offsets 14-15; 600 in units of 0.1 A is 60.0 A. This is the first field that
        /// SetupMessageCellOnly does not have.
        /// </summary>
        public int threshold_Imax; // in 0.1A - 600 = 60.0A

        public int ID_StromOpt;
        public int sel_StromOpt; // unit: 32 = EXT OPT0 / 33 = EXT OPT1

        public int ID_Ladung;
        public int sel_Ladung; // unit: 0 = mAh / 1 = % volume (0.01 %)
        public int value_Ladung; // in mAh
        public int LadungSelect; // auto get voltasge indirect charging
        public int threshold_Ladung; // alarm charging > max_indirect_charging
        public int threshold_PcTank; // alarm PcTank < min amount (percent value)

        public int ID_Upm;
        public int sel_Upm; // unit: 0 = 1 Ump / 1 = 1/10 Umd / 2 = 1/100 Umd
        public int value_ImpUmd;
        public int value_GearReduction;
        public int threshold_Upm;

        public int ID_UpmMax;
        public int el_UpmMax; // unit: 0 = rpm / 1 = rpmd (rpm * 10) / 2 = rpmd (rpm * 100)

        /// <summary>
        /// Last byte of the layout, at offset 38; it is read, written, copied and compared like
        /// every other field.
        /// </summary>
        public int dummy;

        public SetupMessage()
        { }

        /// <summary>
        /// Accepts only an array of exactly 39 bytes; fromBuffer then decodes it from offset 0.
        /// </summary>
        public SetupMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");

            fromBuffer(buffer, 0);
        }

        /// <summary>
        /// Copies field by field; every field is an int, so the copy shares no state with obj. A
        /// null obj throws when its first field is read.
        /// </summary>
        public SetupMessage(SetupMessage obj)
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

            this.threshold_Imax = obj.threshold_Imax;

            this.ID_StromOpt = obj.ID_StromOpt;
            this.sel_StromOpt = obj.sel_StromOpt;

            this.ID_Ladung = obj.ID_Ladung;
            this.sel_Ladung = obj.sel_Ladung;
            this.value_Ladung = obj.value_Ladung;
            this.LadungSelect = obj.LadungSelect;
            this.threshold_Ladung = obj.threshold_Ladung;
            this.threshold_PcTank = obj.threshold_PcTank;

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
        /// 17 one-byte fields plus 11 two-byte fields give 17 + 22 = 39 bytes. This sum must match
        /// what fromBuffer reads and what getBuffer writes.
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

                Int16Size +

                UInt8Size +
                UInt8Size +

                UInt8Size +
                UInt8Size +

                Int16Size +
                Int16Size +
                Int16Size +
                Int16Size +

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
        /// Decodes in place from position, advancing a local cursor after each field. The caller's
        /// variable is not moved, so a caller reading several messages from one buffer must add
        /// getSize() itself. Once the bounds check passes, every field is replaced.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            // Rejects a buffer that cannot hold all 39 bytes from position; for example, position
            // 2 needs a length of at least 41. Extra bytes after the message are allowed.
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

            // First 16-bit field, at offsets 4-5. Its byte order is whatever
            // NumberConvert.getInt16 uses, and toBufferInt16 in getBuffer must use the same order
            // for a round trip.
            threshold_LipoAlarm = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            threshold_Capacity = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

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

            threshold_Imax = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            ID_StromOpt = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            sel_StromOpt = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            ID_Ladung = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            sel_Ladung = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;

            value_Ladung = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            LadungSelect = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            threshold_Ladung = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

            threshold_PcTank = NumberConvert.getInt16(buffer, position);
            position += Int16Size;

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

            // dummy sits at offset 38; the cursor then equals position + 39, which matches
            // getSize().
            dummy = NumberConvert.getUInt8(buffer, position);
            position += UInt8Size;
        }

        /// <summary>
        /// Writes the fields in the same order and widths that fromBuffer reads them, so decoding
        /// the result at offset 0 restores the same values when each value fits its width.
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

            buffer.AddRange(NumberConvert.toBufferInt16(threshold_Imax));

            buffer.AddRange(NumberConvert.toBufferUInt8(ID_StromOpt));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_StromOpt));

            buffer.AddRange(NumberConvert.toBufferUInt8(ID_Ladung));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_Ladung));
            buffer.AddRange(NumberConvert.toBufferInt16(value_Ladung));
            buffer.AddRange(NumberConvert.toBufferInt16(LadungSelect));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_Ladung));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_PcTank));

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
        /// Overloads rather than overrides object.Equals, so only calls where the argument's static
        /// type is SetupMessage reach this field-by-field test. A null obj throws instead of
        /// returning false.
        /// </summary>
        public bool Equals(SetupMessage obj)
        {
            // && short-circuits, so the test stops at the first differing field; the order of the
            // checks does not change the result.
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

                this.threshold_Imax.Equals(obj.threshold_Imax) &&

                this.ID_StromOpt.Equals(obj.ID_StromOpt) &&
                this.sel_StromOpt.Equals(obj.sel_StromOpt) &&

                this.ID_Ladung.Equals(obj.ID_Ladung) &&
                this.sel_Ladung.Equals(obj.sel_Ladung) &&
                this.value_Ladung.Equals(obj.value_Ladung) &&
                this.LadungSelect.Equals(obj.LadungSelect) &&
                this.threshold_Ladung.Equals(obj.threshold_Ladung) &&
                this.threshold_PcTank.Equals(obj.threshold_PcTank) &&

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
