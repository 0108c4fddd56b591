/*
 * Holds a fixed 12-byte configuration message for flaps, spoiler, airbrake, snapflap and aileron
 * mixing, and converts it to and from bytes. A buffer is decoded by the byte[] constructor or by
 * fromBuffer, which read the fields at consecutive offsets through NumberConvert. getBuffer writes
 * the fields back in the same order. getSize, the read order and the write order must therefore
 * stay in step. The copy constructor and Equals work field by field over the same nine fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixridor_1_3_6.communication.messages
{
    public class FlapsConfiguration
    {
        /// <summary>
        /// On the wire the three static_* values take two bytes each, and the other six fields take
        /// one byte each.
        /// </summary>
        public int static_flaps;
        public int allow_proportional_flaps;
        public int static_spoiler;
        public int allow_proportional_spoiler;
        public int static_airbrake;
        public int allow_proportional_airbrake;
        public int enable_snapflap;
        public int enable_aileronmix_middle;
        public int enable_aileronmix_inner;
       
        
        public FlapsConfiguration() { }

        /// <summary>
        /// Requires a buffer of exactly getSize() bytes, unlike fromBuffer, which accepts longer
        /// buffers; a 13-byte buffer throws here.
        /// </summary>
        public FlapsConfiguration(byte[] buffer)
        {
            if(buffer.Length != getSize())
            {
                throw new Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");    
            }
            fromBuffer(buffer, 0);
        }

        public FlapsConfiguration(FlapsConfiguration obj)
        {
            static_flaps = obj.static_flaps;
            allow_proportional_flaps = obj.allow_proportional_flaps;
            static_spoiler = obj.static_spoiler;
            allow_proportional_spoiler = obj.allow_proportional_spoiler;
            static_airbrake = obj.static_airbrake;
            allow_proportional_airbrake = obj.allow_proportional_airbrake;
            enable_snapflap = obj.enable_snapflap;
            enable_aileronmix_middle = obj.enable_aileronmix_middle;
            enable_aileronmix_inner = obj.enable_aileronmix_inner;
        }

        /// <summary>
        /// The sum is 3 × 2 + 6 × 1 = 12 bytes, which must match the reads in fromBuffer and the
        /// writes in getBuffer.
        /// </summary>
        public static int getSize()
        {
            return
                sizeof(short) +
                sizeof(sbyte) +
                sizeof(short) +
                sizeof(sbyte) +
                sizeof(short) +
                sizeof(sbyte) +
                sizeof(sbyte) +
                    sizeof(sbyte) +
                    sizeof(sbyte);
        }
        /// <summary>
        /// Decodes from the given start offset, so the message can sit inside a larger buffer.
        /// Relative to position, the fields are read at offsets 0–1, 2, 3–4, 5, 6–7, 8, 9, 10 and
        /// 11.
        /// </summary>
        public void fromBuffer(byte[] buffer, int position)
        {
            // Runs before any field is assigned, so a short buffer throws and leaves the existing
            // values untouched. For example, position 4 in a 15-byte buffer gives 4 + 12 = 16 >
            // 15, which throws.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");
            }

            static_flaps = NumberConvert.getInt16(buffer, position);
            position += sizeof(short);
            allow_proportional_flaps = NumberConvert.getUInt8(buffer, position);
            position += sizeof(sbyte);
            static_spoiler = NumberConvert.getInt16(buffer, position);
            position += sizeof(short);
            allow_proportional_spoiler = NumberConvert.getUInt8(buffer, position);
            position += sizeof(sbyte);
            static_airbrake = NumberConvert.getInt16(buffer, position);
            position += sizeof(short);
            allow_proportional_airbrake = NumberConvert.getUInt8(buffer, position);
            position += sizeof(sbyte);
            enable_snapflap = NumberConvert.getUInt8(buffer, position);
            position += sizeof(sbyte);
            enable_aileronmix_middle = NumberConvert.getUInt8(buffer, position);
            position += sizeof(sbyte);
            enable_aileronmix_inner = NumberConvert.getUInt8(buffer, position);
            position += sizeof(sbyte);
        }

        /// <summary>
        /// Appends the fields in the same order that fromBuffer reads them, so bytes produced here
        /// decode back with fromBuffer.
        /// </summary>
        public byte[] getBuffer()
        {
            List<byte> buffer = new List<byte>();
            buffer.AddRange(NumberConvert.toBufferInt16(static_flaps));
            buffer.AddRange(NumberConvert.toBufferUInt8(allow_proportional_flaps));
            buffer.AddRange(NumberConvert.toBufferInt16(static_spoiler));
            buffer.AddRange(NumberConvert.toBufferUInt8(allow_proportional_spoiler));
            buffer.AddRange(NumberConvert.toBufferInt16(static_airbrake));
            buffer.AddRange(NumberConvert.toBufferUInt8(allow_proportional_airbrake));
            buffer.AddRange(NumberConvert.toBufferUInt8(enable_snapflap));
            buffer.AddRange(NumberConvert.toBufferUInt8(enable_aileronmix_middle));
            buffer.AddRange(NumberConvert.toBufferUInt8(enable_aileronmix_inner));
            return buffer.ToArray();
        }
        
        /// <summary>
        /// Compares all nine fields by value. It is an overload taking FlapsConfiguration, separate
        /// from object.Equals.
        /// </summary>
        public bool Equals(FlapsConfiguration obj)
        {
            if (
                static_flaps.Equals(obj.static_flaps) &&
                allow_proportional_flaps.Equals(obj.allow_proportional_flaps) &&
                static_spoiler.Equals(obj.static_spoiler) &&
                allow_proportional_spoiler.Equals(obj.allow_proportional_spoiler) &&
                static_airbrake.Equals(obj.static_airbrake) &&
                allow_proportional_airbrake.Equals(obj.allow_proportional_airbrake) &&
                enable_snapflap.Equals(obj.enable_snapflap) &&
                enable_aileronmix_middle.Equals(obj.enable_aileronmix_middle) &&
                enable_aileronmix_inner.Equals(obj.enable_aileronmix_inner)
            )
            {
                return true;
            }
            return false;
        }
    }

    
}
