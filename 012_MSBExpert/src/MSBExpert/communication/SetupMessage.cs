/*
 * Holds one block of settings as 34 integer fields and converts it to and from a fixed 39-byte
 * buffer. Each field maps to a one- or two-byte slot at a set offset. fromBuffer reads the slots
 * in declaration order and getBuffer writes them back in that same order, so both must change
 * together whenever a field is added, moved or resized. The byte constructor, the copy constructor
 * and Equals walk the same field list, and getSize must equal the sum of the slot widths.
 */
namespace MSBExpert.communication {
  public class SetupMessage {
    /// <summary>
    /// Two static byte codes kept beside the layout. They are not among the 39 bytes that
    /// fromBuffer and getBuffer handle, and because they are static the copy constructor does not
    /// copy them.
    /// </summary>
    static public byte SETUP_READ = 0x02;
    static public byte SETUP_SAVE = 0x03;

    /// <summary>
    /// Fields hold the raw decoded integers: 16-bit slots are read with getUInt16 and 8-bit slots
    /// with getUInt8. brake is at offset 0, batteryType at 1, and batteryVoltage spans 2 to 3.
    /// </summary>
    public int brake;
    public int batteryType;
    public int batteryVoltage;

    /// <summary>
    /// Offsets 4 to 7, one byte each.
    /// </summary>
    public int lowBatteryBehavior;
    public int softStart;
    public int timing;
    public int carmode;

    /// <summary>
    /// reverse is at 8, heliMode at 9 and addressCharge at 10; batteryCapacity takes the 16-bit
    /// slot at 11 to 12.
    /// </summary>
    public int reverse;
    public int heliMode;
    public int addressCharge;
    public int batteryCapacity;

    /// <summary>
    /// batteryCapacityAlarm spans 13 to 14, followed by single bytes at 15, 16 and 17.
    /// </summary>
    public int batteryCapacityAlarm;
    public int addressCurrent;
    public int addressCurrentMax;
    public int addressVoltage;

    /// <summary>
    /// addressVoltageMin is at 18, voltageAlarm spans 19 to 20, addressTemperature is at 21 and
    /// addressRPM at 22.
    /// </summary>
    public int addressVoltageMin;
    public int voltageAlarm;
    public int addressTemperature;
    public int addressRPM;

    /// <summary>
    /// poleNumber is at 23, gearRatio spans 24 to 25, and single bytes follow at 26 and 27.
    /// </summary>
    public int poleNumber;
    public int gearRatio;
    public int addressRPMMax;
    public int presettingSoftstart;

    /// <summary>
    /// Single bytes at offsets 28 to 31.
    /// </summary>
    public int startTorque;
    public int presettingBrake;
    public int automaticBrake;
    public int minBrake;

    /// <summary>
    /// Single bytes at offsets 32 to 35.
    /// </summary>
    public int maxBrake;
    public int becVoltage;
    public int govSpeed;
    public int govResponse;

    /// <summary>
    /// The last three bytes, 36 to 38. The reserved slots are still read, written and compared, so
    /// a round trip keeps whatever the buffer held in them.
    /// </summary>
    public int chargeCounterReset;
    public int reserved1;
    public int reserved2;

    
    /// <summary>
    /// Leaves every field at its default of 0.
    /// </summary>
    public SetupMessage() {
    }

    /// <summary>
    /// Accepts only a buffer of exactly getSize() bytes, so a 38- or 40-byte array throws, whereas
    /// fromBuffer allows trailing bytes. A null buffer throws NullReferenceException at the Length
    /// check.
    /// </summary>
    public SetupMessage(byte[] buffer) {
      if( buffer.Length != getSize() )
        throw new System.Exception("messagesize(" + getSize() + " bytes) not equal to buffersize(" + buffer.Length + " bytes)");
      fromBuffer(buffer, 0);
    }
    /// <summary>
    /// Copies all 34 integer fields by value, so the new instance can be edited without affecting
    /// obj. A null obj throws NullReferenceException.
    /// </summary>
    public SetupMessage(SetupMessage obj) {
      this.brake = obj.brake;
      this.batteryType = obj.batteryType;
      this.batteryVoltage = obj.batteryVoltage;

      this.lowBatteryBehavior = obj.lowBatteryBehavior;
      this.softStart = obj.softStart;
      this.timing = obj.timing;
      this.carmode = obj.carmode;

      this.reverse = obj.reverse;
      this.heliMode = obj.heliMode;
      this.addressCharge = obj.addressCharge;
      this.batteryCapacity = obj.batteryCapacity;

      this.batteryCapacityAlarm = obj.batteryCapacityAlarm;
      this.addressCurrent = obj.addressCurrent;
      this.addressCurrentMax = obj.addressCurrentMax;
      this.addressVoltage = obj.addressVoltage;

      this.addressVoltageMin = obj.addressVoltageMin;
      this.voltageAlarm = obj.voltageAlarm;
      this.addressTemperature = obj.addressTemperature;
      this.addressRPM = obj.addressRPM;

      this.poleNumber = obj.poleNumber;
      this.gearRatio = obj.gearRatio;
      this.addressRPMMax = obj.addressRPMMax;
      this.presettingSoftstart = obj.presettingSoftstart;

      this.startTorque = obj.startTorque;
      this.presettingBrake = obj.presettingBrake;
      this.automaticBrake = obj.automaticBrake;
      this.minBrake = obj.minBrake;

      this.maxBrake = obj.maxBrake;
      this.becVoltage = obj.becVoltage;
      this.govSpeed = obj.govSpeed;
      this.govResponse = obj.govResponse;

      this.chargeCounterReset = obj.chargeCounterReset;
      this.reserved1 = obj.reserved1;
      this.reserved2 = obj.reserved2;
    }

    /// <summary>
    /// Fixed total of the slot widths: 29 one-byte fields plus 5 two-byte fields, 29 + 10 = 39. It
    /// must be updated along with fromBuffer and getBuffer.
    /// </summary>
    public static int getSize() {
      return 39;
    }
  
    /// <summary>
    /// Decodes from position onward. The check requires position + 39 &lt;= buffer.Length, so with
    /// position 5 a 44-byte buffer passes and a 43-byte one throws. position is passed by value, so
    /// the caller's variable is not advanced; a caller reading several messages from one buffer
    /// must add getSize() itself.
    /// </summary>
    public void fromBuffer(byte[] buffer, int position) {
      if( (position+getSize()) > buffer.Length )
        throw new System.Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() + " bytes)");

      // Each read is followed by an advance equal to its width, 1 for getUInt8 and 2 for
      // getUInt16. A wrong increment would shift every later field.
      brake = NumberConvert.getUInt8(buffer, position);
      position += 1;
      batteryType = NumberConvert.getUInt8(buffer, position);
      position += 1;
      // Two-byte slot at offsets 2 and 3. The byte order is whatever NumberConvert.getUInt16 uses,
      // and toBufferUInt16 in getBuffer must match it.
      batteryVoltage = NumberConvert.getUInt16(buffer, position);
      position += 2;

      lowBatteryBehavior = NumberConvert.getUInt8(buffer, position);
      position += 1;
      softStart = NumberConvert.getUInt8(buffer, position);
      position += 1;
      timing = NumberConvert.getUInt8(buffer, position);
      position += 1;
      carmode = NumberConvert.getUInt8(buffer, position);
      position += 1;

      reverse = NumberConvert.getUInt8(buffer, position);
      position += 1;
      heliMode = NumberConvert.getUInt8(buffer, position);
      position += 1;
      addressCharge = NumberConvert.getUInt8(buffer, position);
      position += 1;
      batteryCapacity = NumberConvert.getUInt16(buffer, position);
      position += 2;

      batteryCapacityAlarm = NumberConvert.getUInt16(buffer, position);
      position += 2;
      addressCurrent = NumberConvert.getUInt8(buffer, position);
      position += 1;
      addressCurrentMax = NumberConvert.getUInt8(buffer, position);
      position += 1;
      addressVoltage = NumberConvert.getUInt8(buffer, position);
      position += 1;

      addressVoltageMin = NumberConvert.getUInt8(buffer, position);
      position += 1;
      voltageAlarm = NumberConvert.getUInt16(buffer, position);
      position += 2;
      addressTemperature = NumberConvert.getUInt8(buffer, position);
      position += 1;
      addressRPM = NumberConvert.getUInt8(buffer, position);
      position += 1;
      
      poleNumber = NumberConvert.getUInt8(buffer, position);
      position += 1;
      gearRatio = NumberConvert.getUInt16(buffer, position);
      position += 2;
      addressRPMMax = NumberConvert.getUInt8(buffer, position);
      position += 1;
      presettingSoftstart = NumberConvert.getUInt8(buffer, position);
      position += 1;

      startTorque = NumberConvert.getUInt8(buffer, position);
      position += 1;
      presettingBrake = NumberConvert.getUInt8(buffer, position);
      position += 1;
      automaticBrake = NumberConvert.getUInt8(buffer, position);
      position += 1;
      minBrake = NumberConvert.getUInt8(buffer, position);
      position += 1;

      maxBrake = NumberConvert.getUInt8(buffer, position);
      position += 1;
      becVoltage = NumberConvert.getUInt8(buffer, position);
      position += 1;
      govSpeed = NumberConvert.getUInt8(buffer, position);
      position += 1;
      govResponse = NumberConvert.getUInt8(buffer, position);
      position += 1;

      chargeCounterReset = NumberConvert.getUInt8(buffer, position);
      position += 1;
      reserved1 = NumberConvert.getUInt8(buffer, position);
      position += 1;
      // After this read, position has advanced by exactly 39 from where it started.
      reserved2 = NumberConvert.getUInt8(buffer, position);
      position += 1;
    }

    /// <summary>
    /// Appends each field's encoding in the same order as fromBuffer. new
    /// SetupMessage(m.getBuffer()) reproduces m's values as long as the helpers return 1 and 2
    /// bytes and each value fits its slot. The list grows as needed, and ToArray produces the final
    /// array.
    /// </summary>
    public byte[] getBuffer() {
      System.Collections.Generic.List<byte> b = new System.Collections.Generic.List<byte>();
      b.AddRange(NumberConvert.toBufferUInt8(brake));
      b.AddRange(NumberConvert.toBufferUInt8(batteryType));
      b.AddRange(NumberConvert.toBufferUInt16(batteryVoltage));

      b.AddRange(NumberConvert.toBufferUInt8(lowBatteryBehavior));
      b.AddRange(NumberConvert.toBufferUInt8(softStart));
      b.AddRange(NumberConvert.toBufferUInt8(timing));
      b.AddRange(NumberConvert.toBufferUInt8(carmode));

      b.AddRange(NumberConvert.toBufferUInt8(reverse));
      b.AddRange(NumberConvert.toBufferUInt8(heliMode));
      b.AddRange(NumberConvert.toBufferUInt8(addressCharge));
      b.AddRange(NumberConvert.toBufferUInt16(batteryCapacity));

      b.AddRange(NumberConvert.toBufferUInt16(batteryCapacityAlarm));
      b.AddRange(NumberConvert.toBufferUInt8(addressCurrent));
      b.AddRange(NumberConvert.toBufferUInt8(addressCurrentMax));
      b.AddRange(NumberConvert.toBufferUInt8(addressVoltage));

      b.AddRange(NumberConvert.toBufferUInt8(addressVoltageMin));
      b.AddRange(NumberConvert.toBufferUInt16(voltageAlarm));
      b.AddRange(NumberConvert.toBufferUInt8(addressTemperature));
      b.AddRange(NumberConvert.toBufferUInt8(addressRPM));

      b.AddRange(NumberConvert.toBufferUInt8(poleNumber));
      b.AddRange(NumberConvert.toBufferUInt16(gearRatio));
      b.AddRange(NumberConvert.toBufferUInt8(addressRPMMax));
      b.AddRange(NumberConvert.toBufferUInt8(presettingSoftstart));

      b.AddRange(NumberConvert.toBufferUInt8(startTorque));
      b.AddRange(NumberConvert.toBufferUInt8(presettingBrake));
      b.AddRange(NumberConvert.toBufferUInt8(automaticBrake));
      b.AddRange(NumberConvert.toBufferUInt8(minBrake));

      b.AddRange(NumberConvert.toBufferUInt8(maxBrake));
      b.AddRange(NumberConvert.toBufferUInt8(becVoltage));
      b.AddRange(NumberConvert.toBufferUInt8(govSpeed));
      b.AddRange(NumberConvert.toBufferUInt8(govResponse));

      b.AddRange(NumberConvert.toBufferUInt8(chargeCounterReset));
      b.AddRange(NumberConvert.toBufferUInt8(reserved1));
      b.AddRange(NumberConvert.toBufferUInt8(reserved2));
      return b.ToArray();
    }

    /// <summary>
    /// Compares all 34 fields joined by short-circuit &amp;&amp;, so the first mismatch yields
    /// false. This is an overload taking SetupMessage, not an override of object.Equals, so calls
    /// through an object reference and the == operator still compare references. A null obj throws
    /// NullReferenceException.
    /// </summary>
    public bool Equals(SetupMessage obj) {
      if (this.brake.Equals(obj.brake)
        && this.batteryType.Equals(obj.batteryType)
        && this.batteryVoltage.Equals(obj.batteryVoltage)

        && this.lowBatteryBehavior.Equals(obj.lowBatteryBehavior)
        && this.softStart.Equals(obj.softStart)
        && this.timing.Equals(obj.timing)
        && this.carmode.Equals(obj.carmode)

        && this.reverse.Equals(obj.reverse)
        && this.heliMode.Equals(obj.heliMode)
        && this.addressCharge.Equals(obj.addressCharge)
        && this.batteryCapacity.Equals(obj.batteryCapacity)

        && this.batteryCapacityAlarm.Equals(obj.batteryCapacityAlarm)
        && this.addressCurrent.Equals(obj.addressCurrent)
        && this.addressCurrentMax.Equals(obj.addressCurrentMax)
        && this.addressVoltage.Equals(obj.addressVoltage)

        && this.addressVoltageMin.Equals(obj.addressVoltageMin)
        && this.voltageAlarm.Equals(obj.voltageAlarm)
        && this.addressTemperature.Equals(obj.addressTemperature)
        && this.addressRPM.Equals(obj.addressRPM)

        && this.poleNumber.Equals(obj.poleNumber)
        && this.gearRatio.Equals(obj.gearRatio)
        && this.addressRPMMax.Equals(obj.addressRPMMax)
        && this.presettingSoftstart.Equals(obj.presettingSoftstart)

        && this.startTorque.Equals(obj.startTorque)
        && this.presettingBrake.Equals(obj.presettingBrake)
        && this.automaticBrake.Equals(obj.automaticBrake)
        && this.minBrake.Equals(obj.minBrake)

        && this.maxBrake.Equals(obj.maxBrake)
        && this.becVoltage.Equals(obj.becVoltage)
        && this.govSpeed.Equals(obj.govSpeed)
        && this.govResponse.Equals(obj.govResponse)

        && this.chargeCounterReset.Equals(obj.chargeCounterReset)
        && this.reserved1.Equals(obj.reserved1)
        && this.reserved2.Equals(obj.reserved2)
        ) {
        return true;
      }
      return false;
    }
  }
}
