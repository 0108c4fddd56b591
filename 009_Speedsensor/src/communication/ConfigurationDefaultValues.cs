/*
 * Holds the factory default for each sensor configuration setting, keyed by attribute name, and
 * hands out one shared table that is built the first time it is asked for.
 */
using System;
using System.Collections.Generic;

namespace Speedsensor.communication
{
    public class ConfigurationDefaultValues
    {
        /// <summary>
        /// Filled on the first getDefaults call and then returned to every caller, so any change
        /// made through the returned dictionary is seen by all later callers.
        /// </summary>
        private static Dictionary<String, long> defaultValues;

        /// <summary>
        /// Builds a new table on each call. The keys must name settable attributes of SetupMessage,
        /// because Device.getDefaultConfig throws when one of them cannot be set.
        /// </summary>
        public static Dictionary<String, long> init_system_configuration()
        {
            return new Dictionary<string, long>
                                    {
                                        {"ID_Speed", 5},
                                        {"ID_SpeedMax", 255},
                                        {"ID_Hoehe", 7},
                                        {"ID_HoeheOpt", 255},
                                        {"ID_Vario", 6},
                                        {"ID_VarioMax", 255},
                                        {"threshold_maxSpeed", 2000},
                                        {"threshold_minSpeed", 200},
                                        {"threshold_minSpdOff", 150},
                                        {"threshold_maxHoehe", 200},
                                        {"threshold_minHoehe", 0},
                                        {"VarioIntTime", 20},
                                        {"threshold_maxDecline", -10},
                                        {"SelfDecline", 10},
                                        {"TekValue", 100},
                                    };
        }

        public static Dictionary<String, long> getDefaults()
        {
            if (defaultValues == null) {
                defaultValues = init_system_configuration();
            }
            return defaultValues;
        }
    }
}
