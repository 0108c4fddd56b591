using System.Collections.Generic;

namespace MSBExpert.communication
{
    /// <summary>
    /// Factory settings for the setup message, one entry per SetupMessage field and under the
    /// field's name (ConfigHelper.getDefaultConfig throws on a key that names no field).
    /// </summary>
    public class ConfigurationDefaultValues
    {
        /// <summary>
        /// Builds a new dictionary on every call, so callers may change the result freely.
        /// </summary>
        public static Dictionary<string, long> getDefaults()
        {
            Dictionary<string, long> tmp = new Dictionary<string, long>();
            tmp.Add("brake", 0); // switch off
            tmp.Add("batteryType", 0); // first battery type; 255 = manual voltage
            tmp.Add("batteryVoltage", 0); // in 0.1V, used only with batteryType 255
            tmp.Add("lowBatteryBehavior", 0);
            tmp.Add("softStart", 0); // softstart_0..4
            tmp.Add("timing", 0); // in degrees
            tmp.Add("carmode", 0); // carmode 0 and heliMode 0 = fixed wing
            tmp.Add("reverse", 0);
            tmp.Add("heliMode", 0);

            // Telemetry addresses 0..15; 255 = not sent, the only value several may share.
            tmp.Add("addressCharge", 255);
            tmp.Add("batteryCapacity", 0); // in mAh
            tmp.Add("batteryCapacityAlarm", 0); // in mAh
            tmp.Add("addressCurrent", 255);
            tmp.Add("addressCurrentMax", 255);
            tmp.Add("addressVoltage", 255);
            tmp.Add("addressVoltageMin", 255);
            tmp.Add("voltageAlarm", 0); // in 0.1V
            tmp.Add("addressTemperature", 255);
            tmp.Add("addressRPM", 255);
            tmp.Add("poleNumber", 2); // the fewest poles a motor has
            tmp.Add("gearRatio", 100); // ratio x100: 1.00 = direct drive
            tmp.Add("addressRPMMax", 255);

            tmp.Add("presettingSoftstart", 0);
            tmp.Add("startTorque", 0); // starttorque_0..4
            tmp.Add("presettingBrake", 0); // presettingBrake_0..3
            tmp.Add("automaticBrake", 0); // in %; 0 lets minBrake and maxBrake apply
            tmp.Add("minBrake", 0); // in %
            tmp.Add("maxBrake", 100); // in %
            tmp.Add("becVoltage", 0); // shown as 5.0V (value / 10 + 5)
            tmp.Add("govSpeed", 0); // govSpeed_0..2
            tmp.Add("govResponse", 0); // govresponse_0..3
            tmp.Add("chargeCounterReset", 0);
            tmp.Add("reserved1", 0);
            tmp.Add("reserved2", 0);
            return tmp;
        }
    }
}
