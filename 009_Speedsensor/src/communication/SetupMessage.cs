/*
 * Holds one configuration record with a fixed 49-byte layout and converts it to and from raw
 * bytes. A record is filled either by the byte-array constructor, which insists on an array of
 * exactly 49 bytes, or by fromBuffer at an offset into a larger array. getBuffer writes the fields
 * back in the same order, and the copy constructor and Equals walk the same field list. One-byte
 * fields go through NumberConvert.getUInt8/toBufferUInt8 and two-byte fields through
 * getInt16/toBufferInt16. Because of this, the field order in fromBuffer, getBuffer, the copy
 * constructor and Equals, and the total in getSize, must always change together.
 */
using System.Collections.Generic;

namespace Speedsensor.communication
{
    /**
     * Message container. Describes composition of configuration messages.
    */
    public class SetupMessage
    {
        /// <summary>
        /// Offset 0, one byte. It is read and written like any other field and is never compared
        /// with getSize(), so a received value is stored and echoed back as-is.
        /// </summary>
        public int size;
        /// <summary>
        /// These two static values are shared by all instances. They are not part of the 49-byte
        /// record: getBuffer does not write them and Equals does not compare them.
        /// </summary>
        public static byte SETUP_READ = 18;
        public static byte SETUP_SAVE = 20;
        public int version;
        public int ID_Speed;
        /// <summary>
        /// Every ID_ and sel_ field in the layout takes one byte on the wire.
        /// </summary>
        public int sel_Speed;
        /** type=WORD, length=1 */
        public int threshold_maxSpeed;
        /// <summary>
        /// Like the fields marked WORD, this one and tubeType, placeholder1, VarioIntTime,
        /// SelfDecline and threshold_maxDecline take two bytes each, even though they carry no
        /// marker comment.
        /// </summary>
        public int threshold_minSpeed;
        public int threshold_minSpdOff;
        public int tubeType;
        public int ID_SpeedMax;
        public int sel_SpeedMax;
        public int ID_SpeedTest;
        public int sel_SpeedTest;
        /// <summary>
        /// Offsets 16-17. It takes part in reading, writing and Equals like the other fields, so
        /// whatever two bytes arrive here are sent back unchanged by getBuffer.
        /// </summary>
        public int placeholder1;
        public int ID_Hoehe;
        public int sel_Hoehe;
        /** type=WORD, length=1 */
        public int threshold_maxHoehe;
        public int threshold_minHoehe;
        public int ID_HoeheOpt;
        public int sel_HoeheOpt;
        public int ID_Vario;
        public int sel_Vario;
        public int VarioIntTime;
        public int SelfDecline;
        /** type=WORD, length=1 */
        public int threshold_maxDecline;
        public int ID_VarioMax;
        public int sel_VarioMax;
        /** type=WORD, length=1 */
        public int TekValue;
        public int ID_PressureVal;
        public int sel_PressureVal;
        public int ID_Tempval;
        public int sel_Tempval;
        public int ID_Uext;
        public int sel_Uext;
        /** type=WORD, length=1 */
        public int threshold_minUext;
        public int ID_UextOpt;
        public int sel_UextOpt;
        /// <summary>
        /// The last byte, at offset 48. This class neither computes nor checks a checksum, so the
        /// byte simply round-trips.
        /// </summary>
        public int checksum_dummy;
        /// <summary>
        /// Leaves every field at zero; the caller fills the fields directly or calls fromBuffer
        /// afterwards.
        /// </summary>
        public SetupMessage() { }

        /// <summary>
        /// Unlike fromBuffer, this constructor rejects a longer array: a 50-byte buffer throws here
        /// even though fromBuffer(buffer, 0) would accept it. A null buffer fails at the Length
        /// access.
        /// </summary>
        public SetupMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new System.Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }

            fromBuffer(buffer, 0);
        }

        /// <summary>
        /// Copies every instance field one by one; a field added to the layout must also be added
        /// here, or copies will silently keep zero for it.
        /// </summary>
        public SetupMessage(SetupMessage obj)
        {
            size = obj.size;
            version = obj.version;
            ID_Speed = obj.ID_Speed;
            sel_Speed = obj.sel_Speed;
            threshold_maxSpeed = obj.threshold_maxSpeed;
            threshold_minSpeed = obj.threshold_minSpeed;
            threshold_minSpdOff = obj.threshold_minSpdOff;
            tubeType = obj.tubeType;
            ID_SpeedMax = obj.ID_SpeedMax;
            sel_SpeedMax = obj.sel_SpeedMax;
            ID_SpeedTest = obj.ID_SpeedTest;
            sel_SpeedTest = obj.sel_SpeedTest;
            placeholder1 = obj.placeholder1;
            ID_Hoehe = obj.ID_Hoehe;
            sel_Hoehe = obj.sel_Hoehe;
            threshold_maxHoehe = obj.threshold_maxHoehe;
            threshold_minHoehe = obj.threshold_minHoehe;
            ID_HoeheOpt = obj.ID_HoeheOpt;
            sel_HoeheOpt = obj.sel_HoeheOpt;
            ID_Vario = obj.ID_Vario;
            sel_Vario = obj.sel_Vario;
            VarioIntTime = obj.VarioIntTime;
            SelfDecline = obj.SelfDecline;
            threshold_maxDecline = obj.threshold_maxDecline;
            ID_VarioMax = obj.ID_VarioMax;
            sel_VarioMax = obj.sel_VarioMax;
            TekValue = obj.TekValue;
            ID_PressureVal = obj.ID_PressureVal;
            sel_PressureVal = obj.sel_PressureVal;
            ID_Tempval = obj.ID_Tempval;
            sel_Tempval = obj.sel_Tempval;
            ID_Uext = obj.ID_Uext;
            sel_Uext = obj.sel_Uext;
            threshold_minUext = obj.threshold_minUext;
            ID_UextOpt = obj.ID_UextOpt;
            sel_UextOpt = obj.sel_UextOpt;
            checksum_dummy = obj.checksum_dummy;
        }

        /// <summary>
        /// The hard-coded total of the layout: 25 one-byte fields plus 12 two-byte fields gives 25
        /// + 24 = 49.
        /// </summary>
        public static int getSize()
        {
            return 49;
        }

        /// <summary>
        /// position is an int passed by value, so the caller's offset does not move; to read
        /// consecutive records, the caller advances by getSize() itself.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            // Example: with a 60-byte buffer, position 11 passes (11 + 49 = 60), while position 12
            // throws (61 > 60).
            if (position + getSize() > buffer.Length)
            {
                throw new System.Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            // Offsets run 0 size, 1 version, 2 ID_Speed, 3 sel_Speed, then the four two-byte
            // fields at 4, 6, 8 and 10.
            size = NumberConvert.getUInt8(buffer, position);
            position += 1;
            version = NumberConvert.getUInt8(buffer, position);
            position += 1;
            ID_Speed = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_Speed = NumberConvert.getUInt8(buffer, position);
            position += 1;
            threshold_maxSpeed = NumberConvert.getInt16(buffer, position);
            position += 2;
            threshold_minSpeed = NumberConvert.getInt16(buffer, position);
            position += 2;
            threshold_minSpdOff = NumberConvert.getInt16(buffer, position);
            position += 2;
            tubeType = NumberConvert.getInt16(buffer, position);
            position += 2;
            ID_SpeedMax = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_SpeedMax = NumberConvert.getUInt8(buffer, position);
            position += 1;
            ID_SpeedTest = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_SpeedTest = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // The two-byte placeholder sits at offsets 16-17, between the SpeedTest pair (14-15)
            // and the Hoehe pair (18-19).
            placeholder1 = NumberConvert.getInt16(buffer, position);
            position += 2;
            ID_Hoehe = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_Hoehe = NumberConvert.getUInt8(buffer, position);
            position += 1;
            threshold_maxHoehe = NumberConvert.getInt16(buffer, position);
            position += 2;
            threshold_minHoehe = NumberConvert.getInt16(buffer, position);
            position += 2;
            ID_HoeheOpt = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_HoeheOpt = NumberConvert.getUInt8(buffer, position);
            position += 1;
            ID_Vario = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_Vario = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // VarioIntTime starts at offset 28, SelfDecline at 30 and threshold_maxDecline at 32.
            VarioIntTime = NumberConvert.getInt16(buffer, position);
            position += 2;
            SelfDecline = NumberConvert.getInt16(buffer, position);
            position += 2;
            threshold_maxDecline = NumberConvert.getInt16(buffer, position);
            position += 2;
            ID_VarioMax = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_VarioMax = NumberConvert.getUInt8(buffer, position);
            position += 1;
            TekValue = NumberConvert.getInt16(buffer, position);
            position += 2;
            ID_PressureVal = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_PressureVal = NumberConvert.getUInt8(buffer, position);
            position += 1;
            ID_Tempval = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_Tempval = NumberConvert.getUInt8(buffer, position);
            position += 1;
            ID_Uext = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_Uext = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // Offsets 44-45, after the three one-byte pairs for pressure, temperature and Uext at
            // 38-43.
            threshold_minUext = NumberConvert.getInt16(buffer, position);
            position += 2;
            ID_UextOpt = NumberConvert.getUInt8(buffer, position);
            position += 1;
            sel_UextOpt = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // Offset 48 is the final byte; after it, position has advanced 49 bytes from its start
            // value.
            checksum_dummy = NumberConvert.getUInt8(buffer, position);
            position += 1;
        }

        /// <summary>
        /// Appends the fields in exactly the order fromBuffer reads them, which is what lets a
        /// record read in be written back with the same layout.
        /// </summary>
        public byte[] getBuffer()
        {
            // A growable list is used so each converter's output can be appended without
            // precomputing offsets; it becomes an array only at the end.
            List<byte> buffer = new List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt8(size));
            buffer.AddRange(NumberConvert.toBufferUInt8(version));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_Speed));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_Speed));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_maxSpeed));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_minSpeed));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_minSpdOff));
            buffer.AddRange(NumberConvert.toBufferInt16(tubeType));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_SpeedMax));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_SpeedMax));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_SpeedTest));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_SpeedTest));
            buffer.AddRange(NumberConvert.toBufferInt16(placeholder1));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_Hoehe));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_Hoehe));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_maxHoehe));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_minHoehe));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_HoeheOpt));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_HoeheOpt));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_Vario));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_Vario));
            buffer.AddRange(NumberConvert.toBufferInt16(VarioIntTime));
            buffer.AddRange(NumberConvert.toBufferInt16(SelfDecline));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_maxDecline));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_VarioMax));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_VarioMax));
            buffer.AddRange(NumberConvert.toBufferInt16(TekValue));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_PressureVal));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_PressureVal));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_Tempval));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_Tempval));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_Uext));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_Uext));
            buffer.AddRange(NumberConvert.toBufferInt16(threshold_minUext));
            buffer.AddRange(NumberConvert.toBufferUInt8(ID_UextOpt));
            buffer.AddRange(NumberConvert.toBufferUInt8(sel_UextOpt));
            buffer.AddRange(NumberConvert.toBufferUInt8(checksum_dummy));

            return buffer.ToArray();
        }

        /// <summary>
        /// This is an overload taking SetupMessage, not an override of object.Equals, so
        /// collections and object-typed comparisons do not use it. obj must be non-null. The static
        /// byte values are not part of the comparison.
        /// </summary>
        public bool Equals(SetupMessage obj)
        {
            // The && chain stops at the first differing field; the result is true only when all
            // instance fields match.
            if (size.Equals(obj.size) &&
                version.Equals(obj.version) &&
                ID_Speed.Equals(obj.ID_Speed) &&
                sel_Speed.Equals(obj.sel_Speed) &&
                threshold_maxSpeed.Equals(obj.threshold_maxSpeed) &&
                threshold_minSpeed.Equals(obj.threshold_minSpeed) &&
                threshold_minSpdOff.Equals(obj.threshold_minSpdOff) &&
                tubeType.Equals(obj.tubeType) &&
                ID_SpeedMax.Equals(obj.ID_SpeedMax) &&
                sel_SpeedMax.Equals(obj.sel_SpeedMax) &&
                ID_SpeedTest.Equals(obj.ID_SpeedTest) &&
                sel_SpeedTest.Equals(obj.sel_SpeedTest) &&
                placeholder1.Equals(obj.placeholder1) &&
                ID_Hoehe.Equals(obj.ID_Hoehe) &&
                sel_Hoehe.Equals(obj.sel_Hoehe) &&
                threshold_maxHoehe.Equals(obj.threshold_maxHoehe) &&
                threshold_minHoehe.Equals(obj.threshold_minHoehe) &&
                ID_HoeheOpt.Equals(obj.ID_HoeheOpt) &&
                sel_HoeheOpt.Equals(obj.sel_HoeheOpt) &&
                ID_Vario.Equals(obj.ID_Vario) &&
                sel_Vario.Equals(obj.sel_Vario) &&
                VarioIntTime.Equals(obj.VarioIntTime) &&
                SelfDecline.Equals(obj.SelfDecline) &&
                threshold_maxDecline.Equals(obj.threshold_maxDecline) &&
                ID_VarioMax.Equals(obj.ID_VarioMax) &&
                sel_VarioMax.Equals(obj.sel_VarioMax) &&
                TekValue.Equals(obj.TekValue) &&
                ID_PressureVal.Equals(obj.ID_PressureVal) &&
                sel_PressureVal.Equals(obj.sel_PressureVal) &&
                ID_Tempval.Equals(obj.ID_Tempval) &&
                sel_Tempval.Equals(obj.sel_Tempval) &&
                ID_Uext.Equals(obj.ID_Uext) &&
                sel_Uext.Equals(obj.sel_Uext) &&
                threshold_minUext.Equals(obj.threshold_minUext) &&
                ID_UextOpt.Equals(obj.ID_UextOpt) &&
                sel_UextOpt.Equals(obj.sel_UextOpt) &&
                checksum_dummy.Equals(obj.checksum_dummy))
                return true;
            else
                return false;
        }
    }
}
