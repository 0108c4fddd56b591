using System.Collections.Generic;

namespace CurrentSensor.communication
{
    /// <summary>
    /// Factory settings for the setup message, keyed by the same names as the SetupMessage fields.
    /// Values are long so that both 8-bit and 16-bit fields fit one type.
    /// </summary>
    public class ConfigurationDefaultValues
    {
        /// <summary>
        /// Builds a new dictionary on every call, so callers may change the result freely. Units
        /// follow the field comments, e.g. 330 in 0.01V is 3.30V and 600 in 0.1A is 60.0A.
        /// </summary>
        public static Dictionary<string, long> init_system_configuration()
        {
            Dictionary<string, long> tmp = new Dictionary<string, long>();
            tmp.Add("size", 38);
            tmp.Add("version", 16);

            tmp.Add("ID_UminZelle", 2);
            tmp.Add("sel_UminZelle", 0); // unit:0 = 0.1V / 1 = 0.01V
            tmp.Add("threshold_LipoAlarm", 330); // in 0.01V

            tmp.Add("threshold_Capacity", 80); // camacity alarm of battery in %

            tmp.Add("sel_AkkuType", 1); // TYP0_NiCd 0, TYP1_LiPo 1

            tmp.Add("ID_UAkku", 255);
            tmp.Add("sel_UAkku", 0); // unit: 0 = 0,1V / 1 = 0,01V

            tmp.Add("ID_Strom", 3);
            tmp.Add("sel_Strom", 0); // unit: 0 = 0,1A / 1 = 0,01A

            tmp.Add("threshold_Imax", 600); // in 0.1A - 600 = 60.0A

            tmp.Add("ID_StromOpt", 255);
            tmp.Add("sel_StromOpt", 32); // unit: 32 = EXT OPT0 / 33 = EXT OPT1

            tmp.Add("ID_Ladung", 4);
            tmp.Add("sel_Ladung", 0); // unit: 0 = mAh / 1 = % volume (0.01 %)
            tmp.Add("value_Ladung", 0); // in mAh
            tmp.Add("LadungSelect", 1); // auto get voltasge indirect charging
            tmp.Add("threshold_Ladung", 2200); // alarm charging > max_indirect_charging
            tmp.Add("threshold_PcTank", 20); // alarm PcTank < min amount (percent value)

            tmp.Add("ID_Upm", 255);
            tmp.Add("sel_Upm", 0); // unit: 0 = 1 Ump / 1 = 1/10 Umd / 2 = 1/100 Umd
            tmp.Add("value_ImpUmd", 2);
            tmp.Add("value_GearReduction", 10);
            tmp.Add("threshold_Upm", 100);

            tmp.Add("ID_UpmMax", 255);
            tmp.Add("el_UpmMax", 0); // unit: 0 = rpm / 1 = rpmd (rpm * 10) / 2 = rpmd (rpm * 100)

            tmp.Add("dummy", 44);

            return tmp;
        }

        /// <summary>
        /// Base defaults, adjusted when the connected device reports type "cell". The dictionary
        /// still holds every key of the full setup, including those the cell-only message has no
        /// field for.
        /// </summary>
        public static Dictionary<string, long> getDefaults()
        {
            Dictionary<string, long> defaults = init_system_configuration();
            if (CurrentSensor.communication.Device.getInstance().type == "cell")
            {
                // Dictionary.Add throws on a key that is already present, so each key is removed
                // before it is added again with the cell value.
                defaults.Remove("threshold_LipoAlarm");
                // 340 in 0.01V raises the cell alarm from 3.30V to 3.40V for the cell-only
                // variant.
                defaults.Add("threshold_LipoAlarm", 340);
                defaults.Remove("ID_Strom");
                // 255 is the same value the defaults give every other ID that starts out unused.
                defaults.Add("ID_Strom", 255);
            }

            return defaults;
        }
    }
}
