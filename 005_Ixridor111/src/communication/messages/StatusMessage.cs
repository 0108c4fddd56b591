/*
 * Converts a 128-byte telemetry snapshot to and from its public fields. fromBuffer reads, in
 * order: version, uptime, temperature and two voltages; eighteen signed 16-bit rcin values;
 * sixteen rc_out values; mode; six sensor axes; three iterators; performance; five single-byte
 * status values; and four debug words. getBuffer writes the same sequence, and Equals compares
 * every field, including each rc_out entry. rc_out is the only reference field. Each constructor
 * gives it 16 entries, and fromBuffer replaces it with the array returned by
 * NumberConvert.getUInt16Array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_1_1.communication.messages
{
    /// <summary>
    /// Live telemetry snapshot of firmware 1.1.1, 128 bytes: the 1.3.6 layout without the flap-phase,
    /// speed-sensor and display fields, with the flaps and dflaps inputs of the 1.1.1 channel
    /// mapping. The field order, widths and signedness below define the wire layout.
    /// </summary>
    public class StatusMessage
    {
        /// <summary>
        /// 0x0A is 10. It is a static byte kept beside the layout and is not written into the 128
        /// bytes.
        /// </summary>
        public static byte GETSTATUS = 0x0A;
        /// <summary>
        /// Default for version. fromBuffer overwrites version with the buffer's value and never
        /// compares it with this one.
        /// </summary>
        public static int VERSION = 5;

        public int version = VERSION;
        /// <summary>
        /// Stored as long so that the unsigned 32-bit value read at offsets 2 to 5, up to
        /// 4294967295, fits.
        /// </summary>
        public long uptime;
        /// <summary>
        /// Read as signed 16-bit, whereas voltage1 and voltage2 after it are read as unsigned.
        /// </summary>
        public int temperature;
        public int voltage1;
        public int voltage2;
        /// <summary>
        /// First of eighteen signed 16-bit inputs, running through rcin_dflaps and occupying
        /// offsets 12 to 47.
        /// </summary>
        public int rcin_throttle;
        public int rcin_aileron;
        public int rcin_aileron_processed;
        public int rcin_elevator;
        public int rcin_elevator_processed;
        public int rcin_rudder;
        public int rcin_rudder_processed;
        public int rcin_mode;
        public int rcin_mode1234;
        public int rcin_gain_aileron;
        public int rcin_gain_elevator;
        public int rcin_gain_rudder;
        public int rcin_trimflight;
        public int rcin_trim_aileron;
        public int rcin_trim_elevator;
        public int rcin_trim_rudder;
        public int rcin_flaps;
        public int rcin_dflaps;
        /// <summary>
        /// Sixteen output values, read and written as unsigned 16-bit at offsets 48 to 79. The copy
        /// constructor and Equals index entries 0 to 15 directly, so an array shorter than 16
        /// throws IndexOutOfRangeException there.
        /// </summary>
        public int[] rc_out;
        /// <summary>
        /// A single byte at offset 80. It shifts every later field onto odd offsets.
        /// </summary>
        public int mode;
        /// <summary>
        /// Six signed 16-bit sensor values, three gyro then three acc, at offsets 81 to 92.
        /// </summary>
        public int gyro_aileron;
        public int gyro_elevator;
        public int gyro_rudder;
        public int acc_aileron;
        public int acc_elevator;
        public int acc_rudder;
        /// <summary>
        /// Long fields that hold signed 32-bit reads, at offsets 93 to 104.
        /// </summary>
        public long iterator_aileron;
        public long iterator_elevator;
        public long iterator_rudder;
        /// <summary>
        /// Signed 16-bit at offsets 105 to 106. It is the only two-byte field between the iterators
        /// and the five single bytes.
        /// </summary>
        public int performance;
        /// <summary>
        /// Five unsigned bytes, from errormode through gain_rudder, at offsets 107 to 111.
        /// </summary>
        public int errormode;
        public int servo_disable;
        public int gain_aileron;
        public int gain_elevator;
        public int gain_rudder;
        /// <summary>
        /// Four long fields holding the signed 32-bit reads at offsets 112 to 127.
        /// </summary>
        public long debug1;
        public long debug2;
        public long debug3;
        public long debug4;

        /// <summary>
        /// Allocates rc_out so that getBuffer, Equals and the copy constructor can index it on a
        /// default instance without a prior parse.
        /// </summary>
        public StatusMessage()
        {
            rc_out = new int[16];
        }

        /// <summary>
        /// Requires a buffer of exactly 128 bytes. If the device sends a differently sized status,
        /// this throws instead of parsing misaligned fields.
        /// </summary>
        public StatusMessage(byte[] buffer)
        {
            if (buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
            }

            rc_out = new int[16];

            fromBuffer(buffer, 0);
        }

        public StatusMessage(StatusMessage obj)
        {
            version = obj.version;
            uptime = obj.uptime;
            temperature = obj.temperature;
            voltage1 = obj.voltage1;
            voltage2 = obj.voltage2;
            rcin_throttle = obj.rcin_throttle;
            rcin_aileron = obj.rcin_aileron;
            rcin_aileron_processed = obj.rcin_aileron_processed;
            rcin_elevator = obj.rcin_elevator;
            rcin_elevator_processed = obj.rcin_elevator_processed;
            rcin_rudder = obj.rcin_rudder;
            rcin_rudder_processed = obj.rcin_rudder_processed;
            rcin_mode = obj.rcin_mode;
            rcin_mode1234 = obj.rcin_mode1234;
            rcin_gain_aileron = obj.rcin_gain_aileron;
            rcin_gain_elevator = obj.rcin_gain_elevator;
            rcin_gain_rudder = obj.rcin_gain_rudder;
            rcin_trimflight = obj.rcin_trimflight;
            rcin_trim_aileron = obj.rcin_trim_aileron;
            rcin_trim_elevator = obj.rcin_trim_elevator;
            rcin_trim_rudder = obj.rcin_trim_rudder;
            rcin_flaps = obj.rcin_flaps;
            rcin_dflaps = obj.rcin_dflaps;
            // A fresh array filled entry by entry, so the copy does not share rc_out with obj.
            // obj.rc_out must hold at least 16 entries.
            rc_out = new int[16];
            rc_out[0] = obj.rc_out[0];
            rc_out[1] = obj.rc_out[1];
            rc_out[2] = obj.rc_out[2];
            rc_out[3] = obj.rc_out[3];
            rc_out[4] = obj.rc_out[4];
            rc_out[5] = obj.rc_out[5];
            rc_out[6] = obj.rc_out[6];
            rc_out[7] = obj.rc_out[7];
            rc_out[8] = obj.rc_out[8];
            rc_out[9] = obj.rc_out[9];
            rc_out[10] = obj.rc_out[10];
            rc_out[11] = obj.rc_out[11];
            rc_out[12] = obj.rc_out[12];
            rc_out[13] = obj.rc_out[13];
            rc_out[14] = obj.rc_out[14];
            rc_out[15] = obj.rc_out[15];
            mode = obj.mode;
            gyro_aileron = obj.gyro_aileron;
            gyro_elevator = obj.gyro_elevator;
            gyro_rudder = obj.gyro_rudder;
            acc_aileron = obj.acc_aileron;
            acc_elevator = obj.acc_elevator;
            acc_rudder = obj.acc_rudder;
            iterator_aileron = obj.iterator_aileron;
            iterator_elevator = obj.iterator_elevator;
            iterator_rudder = obj.iterator_rudder;
            performance = obj.performance;
            errormode = obj.errormode;
            servo_disable = obj.servo_disable;
            gain_aileron = obj.gain_aileron;
            gain_elevator = obj.gain_elevator;
            gain_rudder = obj.gain_rudder;
            debug1 = obj.debug1;
            debug2 = obj.debug2;
            debug3 = obj.debug3;
            debug4 = obj.debug4;
        }

        /// <summary>
        /// Running total of fromBuffer: header 12, 18 rcin values × 2 = 36 (48), rc_out 32 (80),
        /// mode 1 (81), gyro and acc 12 (93), iterators 12 (105), performance 2 (107), five single
        /// bytes (112), debug 16 (128).
        /// </summary>
        public static int getSize()
        {
            return 128;
        }

        /// <summary>
        /// Parses at an offset into a larger buffer. Throws if fewer than 128 bytes remain from
        /// position.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            // Header layout: version at 0 to 1, uptime at 2 to 5, temperature at 6 to 7, voltage1
            // at 8 to 9 and voltage2 at 10 to 11.
            version = NumberConvert.getUInt16(buffer, position);
            position += 2;
            uptime = NumberConvert.getUInt32(buffer, position);
            position += 4;
            temperature = NumberConvert.getInt16(buffer, position);
            position += 2;
            voltage1 = NumberConvert.getUInt16(buffer, position);
            position += 2;
            voltage2 = NumberConvert.getUInt16(buffer, position);
            position += 2;
            rcin_throttle = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_aileron = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_aileron_processed = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_elevator = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_elevator_processed = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_rudder = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_rudder_processed = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_mode = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_mode1234 = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_gain_aileron = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_gain_elevator = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_gain_rudder = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_trimflight = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_trim_aileron = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_trim_elevator = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_trim_rudder = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_flaps = NumberConvert.getInt16(buffer, position);
            position += 2;
            rcin_dflaps = NumberConvert.getInt16(buffer, position);
            position += 2;
            // Reads 16 values starting at offset 48 into the rc_out reference. The following step
            // of 2 × 16 must match the count passed here, or every later field is misread.
            rc_out = NumberConvert.getUInt16Array(buffer, position, 16);
            position += 2 * 16;
            // mode is a single byte, unlike the 16-bit rcin_mode values above.
            mode = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gyro_aileron = NumberConvert.getInt16(buffer, position);
            position += 2;
            gyro_elevator = NumberConvert.getInt16(buffer, position);
            position += 2;
            gyro_rudder = NumberConvert.getInt16(buffer, position);
            position += 2;
            acc_aileron = NumberConvert.getInt16(buffer, position);
            position += 2;
            acc_elevator = NumberConvert.getInt16(buffer, position);
            position += 2;
            acc_rudder = NumberConvert.getInt16(buffer, position);
            position += 2;
            // Three signed 32-bit reads at offsets 93 to 104, stored in long fields.
            iterator_aileron = NumberConvert.getInt32(buffer, position);
            position += 4;
            iterator_elevator = NumberConvert.getInt32(buffer, position);
            position += 4;
            iterator_rudder = NumberConvert.getInt32(buffer, position);
            position += 4;
            performance = NumberConvert.getInt16(buffer, position);
            position += 2;
            // errormode through gain_rudder are read one byte each at offsets 107 to 111, which
            // leaves position at 112 for the debug words.
            errormode = NumberConvert.getUInt8(buffer, position);
            position += 1;
            servo_disable = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_aileron = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_elevator = NumberConvert.getUInt8(buffer, position);
            position += 1;
            gain_rudder = NumberConvert.getUInt8(buffer, position);
            position += 1;
            // Four trailing signed 32-bit debug words fill the last 16 bytes up to 128.
            debug1 = NumberConvert.getInt32(buffer, position);
            position += 4;
            debug2 = NumberConvert.getInt32(buffer, position);
            position += 4;
            debug3 = NumberConvert.getInt32(buffer, position);
            position += 4;
            debug4 = NumberConvert.getInt32(buffer, position);
            position += 4;
        }

        /// <summary>
        /// Mirrors fromBuffer field by field in order, width and signedness. Both methods must
        /// change together, or a serialized snapshot no longer lines up with the 128-byte layout
        /// that getSize and the byte[] constructor require.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();

            buffer.AddRange(NumberConvert.toBufferUInt16(version));
            buffer.AddRange(NumberConvert.toBufferUInt32(uptime));
            buffer.AddRange(NumberConvert.toBufferInt16(temperature));
            buffer.AddRange(NumberConvert.toBufferUInt16(voltage1));
            buffer.AddRange(NumberConvert.toBufferUInt16(voltage2));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_throttle));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_aileron));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_aileron_processed));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_elevator));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_elevator_processed));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_rudder));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_rudder_processed));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_mode));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_mode1234));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_gain_aileron));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_gain_elevator));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_gain_rudder));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_trimflight));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_trim_aileron));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_trim_elevator));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_trim_rudder));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_flaps));
            buffer.AddRange(NumberConvert.toBufferInt16(rcin_dflaps));
            // The whole rc_out array goes to the unsigned 16-bit writer. Its entries fill offsets
            // 48 to 79 only if it holds exactly 16 values.
            buffer.AddRange(NumberConvert.toBufferUInt16(rc_out));
            // One byte for mode, as in fromBuffer, which keeps gyro_aileron at offset 81.
            buffer.AddRange(NumberConvert.toBufferUInt8(mode));
            buffer.AddRange(NumberConvert.toBufferInt16(gyro_aileron));
            buffer.AddRange(NumberConvert.toBufferInt16(gyro_elevator));
            buffer.AddRange(NumberConvert.toBufferInt16(gyro_rudder));
            buffer.AddRange(NumberConvert.toBufferInt16(acc_aileron));
            buffer.AddRange(NumberConvert.toBufferInt16(acc_elevator));
            buffer.AddRange(NumberConvert.toBufferInt16(acc_rudder));
            buffer.AddRange(NumberConvert.toBufferInt32(iterator_aileron));
            buffer.AddRange(NumberConvert.toBufferInt32(iterator_elevator));
            buffer.AddRange(NumberConvert.toBufferInt32(iterator_rudder));
            // Signed 16-bit, matching the getInt16 read in fromBuffer, at offsets 105 to 106.
            buffer.AddRange(NumberConvert.toBufferInt16(performance));
            buffer.AddRange(NumberConvert.toBufferUInt8(errormode));
            buffer.AddRange(NumberConvert.toBufferUInt8(servo_disable));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_aileron));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_elevator));
            buffer.AddRange(NumberConvert.toBufferUInt8(gain_rudder));
            // The four debug words are written last, closing the block at 128 bytes.
            buffer.AddRange(NumberConvert.toBufferInt32(debug1));
            buffer.AddRange(NumberConvert.toBufferInt32(debug2));
            buffer.AddRange(NumberConvert.toBufferInt32(debug3));
            buffer.AddRange(NumberConvert.toBufferInt32(debug4));

            return buffer.ToArray();
        }

        /// <summary>
        /// Compares every field, checking rc_out entry by entry from 0 to 15 rather than by
        /// reference. The &amp;&amp; chain stops at the first mismatch. A null obj, or an rc_out
        /// shorter than 16 on either side, throws.
        /// </summary>
        public Boolean Equals(StatusMessage obj)
        {
            if (
                version.Equals(obj.version) &&
                uptime.Equals(obj.uptime) &&
                temperature.Equals(obj.temperature) &&
                voltage1.Equals(obj.voltage1) &&
                voltage2.Equals(obj.voltage2) &&
                rcin_throttle.Equals(obj.rcin_throttle) &&
                rcin_aileron.Equals(obj.rcin_aileron) &&
                rcin_aileron_processed.Equals(obj.rcin_aileron_processed) &&
                rcin_elevator.Equals(obj.rcin_elevator) &&
                rcin_elevator_processed.Equals(obj.rcin_elevator_processed) &&
                rcin_rudder.Equals(obj.rcin_rudder) &&
                rcin_rudder_processed.Equals(obj.rcin_rudder_processed) &&
                rcin_mode.Equals(obj.rcin_mode) &&
                rcin_mode1234.Equals(obj.rcin_mode1234) &&
                rcin_gain_aileron.Equals(obj.rcin_gain_aileron) &&
                rcin_gain_elevator.Equals(obj.rcin_gain_elevator) &&
                rcin_gain_rudder.Equals(obj.rcin_gain_rudder) &&
                rcin_trimflight.Equals(obj.rcin_trimflight) &&
                rcin_trim_aileron.Equals(obj.rcin_trim_aileron) &&
                rcin_trim_elevator.Equals(obj.rcin_trim_elevator) &&
                rcin_trim_rudder.Equals(obj.rcin_trim_rudder) &&
                rcin_flaps.Equals(obj.rcin_flaps) &&
                rcin_dflaps.Equals(obj.rcin_dflaps) &&
                rc_out[0].Equals(obj.rc_out[0]) &&
                rc_out[1].Equals(obj.rc_out[1]) &&
                rc_out[2].Equals(obj.rc_out[2]) &&
                rc_out[3].Equals(obj.rc_out[3]) &&
                rc_out[4].Equals(obj.rc_out[4]) &&
                rc_out[5].Equals(obj.rc_out[5]) &&
                rc_out[6].Equals(obj.rc_out[6]) &&
                rc_out[7].Equals(obj.rc_out[7]) &&
                rc_out[8].Equals(obj.rc_out[8]) &&
                rc_out[9].Equals(obj.rc_out[9]) &&
                rc_out[10].Equals(obj.rc_out[10]) &&
                rc_out[11].Equals(obj.rc_out[11]) &&
                rc_out[12].Equals(obj.rc_out[12]) &&
                rc_out[13].Equals(obj.rc_out[13]) &&
                rc_out[14].Equals(obj.rc_out[14]) &&
                rc_out[15].Equals(obj.rc_out[15]) &&
                mode.Equals(obj.mode) &&
                gyro_aileron.Equals(obj.gyro_aileron) &&
                gyro_elevator.Equals(obj.gyro_elevator) &&
                gyro_rudder.Equals(obj.gyro_rudder) &&
                acc_aileron.Equals(obj.acc_aileron) &&
                acc_elevator.Equals(obj.acc_elevator) &&
                acc_rudder.Equals(obj.acc_rudder) &&
                iterator_aileron.Equals(obj.iterator_aileron) &&
                iterator_elevator.Equals(obj.iterator_elevator) &&
                iterator_rudder.Equals(obj.iterator_rudder) &&
                performance.Equals(obj.performance) &&
                errormode.Equals(obj.errormode) &&
                servo_disable.Equals(obj.servo_disable) &&
                gain_aileron.Equals(obj.gain_aileron) &&
                gain_elevator.Equals(obj.gain_elevator) &&
                gain_rudder.Equals(obj.gain_rudder) &&
                debug1.Equals(obj.debug1) &&
                debug2.Equals(obj.debug2) &&
                debug3.Equals(obj.debug3) &&
                debug4.Equals(obj.debug4)
                )
                return true;

            // Reached as soon as any compared field differs.
            return false;
        }
    }
}
