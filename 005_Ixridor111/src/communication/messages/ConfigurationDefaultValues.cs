/*
 * Builds the factory-default configuration as flat string-to-long tables and merges them into one
 * cached dictionary. Each init_ method returns a fresh dictionary literal: one holds system-wide
 * settings, and the others are flight-mode tables that all use the same key names. getDefaults
 * joins the system table and four mode tables together through add. Each add call copies the
 * running result and appends the next table with a prefix, so every key becomes a dotted path such
 * as "system.rcout.0.middlepos" or "mode3.aileron.gain". The merged dictionary is built on the
 * first call, and that same instance is returned on every later call.
 */
using System.Collections.Generic;

namespace Ixridor_1_1_1.communication.messages
{
    /// <summary>
    /// Has only static members, so the defaults are reached through the class and an instance
    /// carries no state of its own.
    /// </summary>
    public class ConfigurationDefaultValues
    {
        /// <summary>
        /// Cache for getDefaults: it is null until the first call, then refers to the merged table
        /// with the system and mode1 to mode4 prefixes.
        /// </summary>
        private static Dictionary<string, long> defaultValues;

        /// <summary>
        /// Builds a new dictionary on every call, so a caller can change the result without
        /// affecting other copies or the cache in getDefaults, which copies it through add.
        /// </summary>
        public static Dictionary<string, long> init_system_configuration()
        {
            // Keys use dots for nesting: rcout.N.* repeats the same eight settings for outputs 0
            // to 15, and rcin_channelmapping.* gives one channel index per input. Every output's
            // endpoints sit 800 either side of the 3000 middle position (2200 and 3800). Outputs 0
            // to 4 carry function codes 101, 103, 104, 105 and 102 in that order, and outputs 5 to
            // 15 all carry 255. Only output 0 has reverse set to 1. Output 3 is the only one with
            // failsafe_type 1, and its failsafe_position of 2000 equals rcout_throttle_min.
            return new Dictionary<string, long>()
            {
                {"version", 9},
                {"wingtype", 3},
                {"rcin_receivertype", 5},
                {"rcin_throttle_reverse", 0},
                {"rcin_aileron_reverse", 0},
                {"rcin_elevator_reverse", 0},
                {"rcin_rudder_reverse", 0},
                {"rcin_mode_1_234_reverse", 0},
                {"rcin_mode_234_reverse", 0},
                {"rcin_gain_aileron_reverse", 0},
                {"rcin_gain_elevator_reverse", 0},
                {"rcin_gain_rudder_reverse", 0},
                {"rcin_flaps_reverse", 0},
                {"rcin_dflaps_reverse", 0},
                {"rcin_trimflight_reverse", 0},
                {"rcin_trim_aileron_reverse", 0},
                {"rcin_trim_elevator_reverse", 0},
                {"rcin_trim_rudder_reverse", 0},
                {"rcin_startup_delay", 0},
                {"rcin_allow_trim_with_modeswitch", 1},
                {"rcin_channelmapping.throttle", 3},
                {"rcin_channelmapping.aileron", 0},
                {"rcin_channelmapping.elevator", 1},
                {"rcin_channelmapping.rudder", 2},
                {"rcin_channelmapping.mode_1_234", 18},
                {"rcin_channelmapping.mode_234", 4},
                {"rcin_channelmapping.gain_aileron", 5},
                {"rcin_channelmapping.gain_elevator", 5},
                {"rcin_channelmapping.gain_rudder", 5},
                {"rcin_channelmapping.flaps", 18},
                {"rcin_channelmapping.dflaps", 18},
                {"rcin_channelmapping.trimflight", 18},
                {"rcin_channelmapping.trim_aileron", 18},
                {"rcin_channelmapping.trim_elevator", 18},
                {"rcin_channelmapping.trim_rudder", 18},
                {"rcin_modeswitch_delay_untilnewswitch", 5},
                {"rcin_deadband", 15},
                {"is_default", 1},
                {"modeselect_on_error", 1},
                {"modeselect_on_i2c_error", 1},
                {"rcout.0.middlepos", 3000},
                {"rcout.0.endpos_a", 3800},
                {"rcout.0.endpos_b", 2200},
                {"rcout.0.reverse", 1},
                {"rcout.0.frequency", 42000},
                {"rcout.0.function", 101},
                {"rcout.0.failsafe_type", 2},
                {"rcout.0.failsafe_position", 3000},
                {"rcout.1.middlepos", 3000},
                {"rcout.1.endpos_a", 3800},
                {"rcout.1.endpos_b", 2200},
                {"rcout.1.reverse", 0},
                {"rcout.1.frequency", 42000},
                {"rcout.1.function", 103},
                {"rcout.1.failsafe_type", 2},
                {"rcout.1.failsafe_position", 3000},
                {"rcout.2.middlepos", 3000},
                {"rcout.2.endpos_a", 3800},
                {"rcout.2.endpos_b", 2200},
                {"rcout.2.reverse", 0},
                {"rcout.2.frequency", 42000},
                {"rcout.2.function", 104},
                {"rcout.2.failsafe_type", 2},
                {"rcout.2.failsafe_position", 3000},
                {"rcout.3.middlepos", 3000},
                {"rcout.3.endpos_a", 3800},
                {"rcout.3.endpos_b", 2200},
                {"rcout.3.reverse", 0},
                {"rcout.3.frequency", 42000},
                {"rcout.3.function", 105},
                {"rcout.3.failsafe_type", 1},
                {"rcout.3.failsafe_position", 2000},
                {"rcout.4.middlepos", 3000},
                {"rcout.4.endpos_a", 3800},
                {"rcout.4.endpos_b", 2200},
                {"rcout.4.reverse", 0},
                {"rcout.4.frequency", 42000},
                {"rcout.4.function", 102},
                {"rcout.4.failsafe_type", 2},
                {"rcout.4.failsafe_position", 3000},
                {"rcout.5.middlepos", 3000},
                {"rcout.5.endpos_a", 3800},
                {"rcout.5.endpos_b", 2200},
                {"rcout.5.reverse", 0},
                {"rcout.5.frequency", 42000},
                {"rcout.5.function", 255},
                {"rcout.5.failsafe_type", 2},
                {"rcout.5.failsafe_position", 3000},
                {"rcout.6.middlepos", 3000},
                {"rcout.6.endpos_a", 3800},
                {"rcout.6.endpos_b", 2200},
                {"rcout.6.reverse", 0},
                {"rcout.6.frequency", 42000},
                {"rcout.6.function", 255},
                {"rcout.6.failsafe_type", 2},
                {"rcout.6.failsafe_position", 3000},
                {"rcout.7.middlepos", 3000},
                {"rcout.7.endpos_a", 3800},
                {"rcout.7.endpos_b", 2200},
                {"rcout.7.reverse", 0},
                {"rcout.7.frequency", 42000},
                {"rcout.7.function", 255},
                {"rcout.7.failsafe_type", 2},
                {"rcout.7.failsafe_position", 3000},
                {"rcout.8.middlepos", 3000},
                {"rcout.8.endpos_a", 3800},
                {"rcout.8.endpos_b", 2200},
                {"rcout.8.reverse", 0},
                {"rcout.8.frequency", 42000},
                {"rcout.8.function", 255},
                {"rcout.8.failsafe_type", 2},
                {"rcout.8.failsafe_position", 3000},
                {"rcout.9.middlepos", 3000},
                {"rcout.9.endpos_a", 3800},
                {"rcout.9.endpos_b", 2200},
                {"rcout.9.reverse", 0},
                {"rcout.9.frequency", 42000},
                {"rcout.9.function", 255},
                {"rcout.9.failsafe_type", 2},
                {"rcout.9.failsafe_position", 3000},
                {"rcout.10.middlepos", 3000},
                {"rcout.10.endpos_a", 3800},
                {"rcout.10.endpos_b", 2200},
                {"rcout.10.reverse", 0},
                {"rcout.10.frequency", 42000},
                {"rcout.10.function", 255},
                {"rcout.10.failsafe_type", 2},
                {"rcout.10.failsafe_position", 3000},
                {"rcout.11.middlepos", 3000},
                {"rcout.11.endpos_a", 3800},
                {"rcout.11.endpos_b", 2200},
                {"rcout.11.reverse", 0},
                {"rcout.11.frequency", 42000},
                {"rcout.11.function", 255},
                {"rcout.11.failsafe_type", 2},
                {"rcout.11.failsafe_position", 3000},
                {"rcout.12.middlepos", 3000},
                {"rcout.12.endpos_a", 3800},
                {"rcout.12.endpos_b", 2200},
                {"rcout.12.reverse", 0},
                {"rcout.12.frequency", 42000},
                {"rcout.12.function", 255},
                {"rcout.12.failsafe_type", 2},
                {"rcout.12.failsafe_position", 3000},
                {"rcout.13.middlepos", 3000},
                {"rcout.13.endpos_a", 3800},
                {"rcout.13.endpos_b", 2200},
                {"rcout.13.reverse", 0},
                {"rcout.13.frequency", 42000},
                {"rcout.13.function", 255},
                {"rcout.13.failsafe_type", 2},
                {"rcout.13.failsafe_position", 3000},
                {"rcout.14.middlepos", 3000},
                {"rcout.14.endpos_a", 3800},
                {"rcout.14.endpos_b", 2200},
                {"rcout.14.reverse", 0},
                {"rcout.14.frequency", 42000},
                {"rcout.14.function", 255},
                {"rcout.14.failsafe_type", 2},
                {"rcout.14.failsafe_position", 3000},
                {"rcout.15.middlepos", 3000},
                {"rcout.15.endpos_a", 3800},
                {"rcout.15.endpos_b", 2200},
                {"rcout.15.reverse", 0},
                {"rcout.15.frequency", 42000},
                {"rcout.15.function", 255},
                {"rcout.15.failsafe_type", 2},
                {"rcout.15.failsafe_position", 3000},

				{"rcout_differentiation", 0},
				{"rcout_mix_aileron", 50},
				{"rcout_mix_elevator", 50},
				{"rcout_mix_rudder", 50},
				{"rcout_mix_elevator_on_aileron", 0},
				{"rcout_aileron_flaps_mode", 0},
				{"rcout_aileron_flaps_speed", 10},
				{"rcout_aileron_flaps", 0},
				{"rcout_dflaps_mode", 0},
				{"rcout_dflaps_speed", 10},
				{"rcout_dflaps", 0},
				{"rcout_dedicatedflaps_aileronmix", 0},
				{"rcout_throttle_min", 2000},
				{"rcout_throttle_max", 3800},

				{"sensor_orientation", 1},
				{"sensor_deadband", 0},
				{"sensor_lowpass", 2},
				{"sensor_aileron_invert", 0},
				{"sensor_elevator_invert", 0},
				{"sensor_rudder_invert", 0},
				{"acc_0_null", 0},
				{"acc_1_null", 0},
				{"acc_2_null", 0},
				{"rcout_mix_flaps_on_elevator", 0},
				{"rcout_mix_dflaps_on_elevator", 0},

				{"telemetry_type", 1},
				{"telemetry_addr_voltage1", 0},
				{"telemetry_addr_voltage2", 2},
				{"telemetry_addr_state", 255},
				{"telemetry_addr_mode", 255},
				{"telemetry_addr_gain_aileron", 255},
				{"telemetry_addr_gain_elevator", 255},
				{"telemetry_addr_gain_rudder", 255}
            };
        }
        /// <summary>
        /// On all three axes, gain, gain_p, gain_i, max_i, gain_d and decay are 0, while
        /// rc_dual_rate and gain_direct are 100.
        /// </summary>
        public static Dictionary<string, long> init_mode_safemode()
		{
			// Uses the same 34 keys as every other mode table: four global mix and offset entries
			// plus ten entries each for aileron, elevator and rudder.
			return new Dictionary<string, long>() 
			{ 
				{"aileron_to_rudder_mix", 0},
				{"aileron_flaps", 0},
				{"dflaps", 0},
				{"static_elevator_offset", 0},
				{"aileron.rc_dual_rate", 100},
				{"aileron.gain", 0},
				{"aileron.gain_channel", 0},
				{"aileron.gain_p", 0},
				{"aileron.gain_i", 0},
				{"aileron.max_i", 0},
				{"aileron.gain_d", 0},
				{"aileron.gain_direct", 100},
				{"aileron.decay", 0},
				{"aileron.optimize", 0},				
				{"elevator.rc_dual_rate", 100},
				{"elevator.gain", 0},
				{"elevator.gain_channel", 0},
				{"elevator.gain_p", 0},
				{"elevator.gain_i", 0},
				{"elevator.max_i", 0},
				{"elevator.gain_d", 0},
				{"elevator.gain_direct", 100},
				{"elevator.decay", 0},
				{"elevator.optimize", 0},								
				{"rudder.rc_dual_rate", 100},
				{"rudder.gain", 0},
				{"rudder.gain_channel", 0},
				{"rudder.gain_p", 0},
				{"rudder.gain_i", 0},
				{"rudder.max_i", 0},
				{"rudder.gain_d", 0},
				{"rudder.gain_direct", 100},
				{"rudder.decay", 0},
				{"rudder.optimize", 0}
			};
		}	
		/// <summary>
		/// gain is 30 on every axis, max_i is 8000 and decay is 60. gain_p and gain_i are 30 on
		/// aileron and elevator but 20 on rudder, and rudder gain_direct is 40 against 30
		/// elsewhere.
		/// </summary>
		public static Dictionary<string, long> init_mode_halfmode()
		{
			// getDefaults merges this under the prefix mode2, giving keys such as
			// mode2.rudder.max_i = 8000.
			return new Dictionary<string, long>() 
			{ 
				{"aileron_to_rudder_mix", 0},
				{"aileron_flaps", 0},
				{"dflaps", 0},
				{"static_elevator_offset", 0},
				{"aileron.rc_dual_rate", 100},
				{"aileron.gain", 30},
				{"aileron.gain_channel", 0},
				{"aileron.gain_p", 30},
				{"aileron.gain_i", 30},
				{"aileron.max_i", 8000},
				{"aileron.gain_d", 0},
				{"aileron.gain_direct", 30},
				{"aileron.decay", 60},
				{"aileron.optimize", 0},				
				{"elevator.rc_dual_rate", 100},
				{"elevator.gain", 30},
				{"elevator.gain_channel", 0},
				{"elevator.gain_p", 30},
				{"elevator.gain_i", 30},
				{"elevator.max_i", 8000},
				{"elevator.gain_d", 0},
				{"elevator.gain_direct", 30},
				{"elevator.decay", 60},
				{"elevator.optimize", 0},								
				{"rudder.rc_dual_rate", 100},
				{"rudder.gain", 30},
				{"rudder.gain_channel", 0},
				{"rudder.gain_p", 20},
				{"rudder.gain_i", 20},
				{"rudder.max_i", 8000},
				{"rudder.gain_d", 0},
				{"rudder.gain_direct", 40},
				{"rudder.decay", 60},
				{"rudder.optimize", 0}
			};
		}		
		/// <summary>
		/// Keeps halfmode's gain and gain_direct values, but gain_i, max_i and decay are 0 on every
		/// axis and gain_d is 15 instead. Rudder gain_p is 30 here rather than 20.
		/// </summary>
		public static Dictionary<string, long> init_mode_halfmode_no_integral()
		{
			return new Dictionary<string, long>() 
			{ 
				{"aileron_to_rudder_mix", 0},
				{"aileron_flaps", 0},
				{"dflaps", 0},
				{"static_elevator_offset", 0},
				{"aileron.rc_dual_rate", 100},
				{"aileron.gain", 30},
				{"aileron.gain_channel", 0},
				{"aileron.gain_p", 30},
				{"aileron.gain_i", 0},
				{"aileron.max_i", 0},
				{"aileron.gain_d", 15},
				{"aileron.gain_direct", 30},
				{"aileron.decay", 0},
				{"aileron.optimize", 0},				
				{"elevator.rc_dual_rate", 100},
				{"elevator.gain", 30},
				{"elevator.gain_channel", 0},
				{"elevator.gain_p", 30},
				{"elevator.gain_i", 0},
				{"elevator.max_i", 0},
				{"elevator.gain_d", 15},
				{"elevator.gain_direct", 30},
				{"elevator.decay", 0},
				{"elevator.optimize", 0},								
				{"rudder.rc_dual_rate", 100},
				{"rudder.gain", 30},
				{"rudder.gain_channel", 0},
				{"rudder.gain_p", 30},
				{"rudder.gain_i", 0},
				{"rudder.max_i", 0},
				{"rudder.gain_d", 15},
				{"rudder.gain_direct", 40},
				{"rudder.decay", 0},
				{"rudder.optimize", 0}
			};
		}			
		/// <summary>
		/// Matches halfmode except that max_i is 10000 and decay is 0 on aileron and elevator.
		/// Rudder keeps decay 60.
		/// </summary>
		public static Dictionary<string, long> init_mode_fullmode()
		{
			// getDefaults merges this under the prefix mode3, so mode3.aileron.max_i reads 10000.
			return new Dictionary<string, long>() 
			{ 
				{"aileron_to_rudder_mix", 0},
				{"aileron_flaps", 0},
				{"dflaps", 0},
				{"static_elevator_offset", 0},
				{"aileron.rc_dual_rate", 100},
				{"aileron.gain", 30},
				{"aileron.gain_channel", 0},
				{"aileron.gain_p", 30},
				{"aileron.gain_i", 30},
				{"aileron.max_i", 10000},
				{"aileron.gain_d", 0},
				{"aileron.gain_direct", 30},
				{"aileron.decay", 0},
				{"aileron.optimize", 0},				
				{"elevator.rc_dual_rate", 100},
				{"elevator.gain", 30},
				{"elevator.gain_channel", 0},
				{"elevator.gain_p", 30},
				{"elevator.gain_i", 30},
				{"elevator.max_i", 10000},
				{"elevator.gain_d", 0},
				{"elevator.gain_direct", 30},
				{"elevator.decay", 0},
				{"elevator.optimize", 0},								
				{"rudder.rc_dual_rate", 100},
				{"rudder.gain", 30},
				{"rudder.gain_channel", 0},
				{"rudder.gain_p", 20},
				{"rudder.gain_i", 20},
				{"rudder.max_i", 10000},
				{"rudder.gain_d", 0},
				{"rudder.gain_direct", 40},
				{"rudder.decay", 60},
				{"rudder.optimize", 0}
			};
		}	
		/// <summary>
		/// gain is 80 on every axis, the highest of the mode tables. gain_p, gain_i and gain_direct
		/// are all 30, rudder included, and max_i is 20000.
		/// </summary>
		public static Dictionary<string, long> init_mode_torquemode()
		{
			// getDefaults merges this under the prefix mode4, so mode4.rudder.gain reads 80.
			return new Dictionary<string, long>() 
			{ 
				{"aileron_to_rudder_mix", 0},
				{"aileron_flaps", 0},
				{"dflaps", 0},
				{"static_elevator_offset", 0},
				{"aileron.rc_dual_rate", 100},
				{"aileron.gain", 80},
				{"aileron.gain_channel", 0},
				{"aileron.gain_p", 30},
				{"aileron.gain_i", 30},
				{"aileron.max_i", 20000},
				{"aileron.gain_d", 0},
				{"aileron.gain_direct", 30},
				{"aileron.decay", 0},
				{"aileron.optimize", 0},				
				{"elevator.rc_dual_rate", 100},
				{"elevator.gain", 80},
				{"elevator.gain_channel", 0},
				{"elevator.gain_p", 30},
				{"elevator.gain_i", 30},
				{"elevator.max_i", 20000},
				{"elevator.gain_d", 0},
				{"elevator.gain_direct", 30},
				{"elevator.decay", 0},
				{"elevator.optimize", 0},								
				{"rudder.rc_dual_rate", 100},
				{"rudder.gain", 80},
				{"rudder.gain_channel", 0},
				{"rudder.gain_p", 30},
				{"rudder.gain_i", 30},
				{"rudder.max_i", 20000},
				{"rudder.gain_d", 0},
				{"rudder.gain_direct", 30},
				{"rudder.decay", 0},
				{"rudder.optimize", 0}
			};
		}	
        /// <summary>
        /// Returns the merged default table, building it from the system table and four mode tables
        /// on the first call only.
        /// </summary>
        public static Dictionary<string, long> getDefaults()
        {
            // Lazy build: later calls return the cached instance itself, so any change a caller
            // makes to it is seen by every later caller.
            if(defaultValues == null)
            {
                // Starting from an empty dictionary gives the system keys a prefix like the mode
                // tables get; for example, version 9 becomes system.version = 9.
                defaultValues = add(new Dictionary<string, long>(), ConfigurationDefaultValues.init_system_configuration(), "system");
                // Each step copies every key gathered so far into a new dictionary. The distinct
                // prefixes keep the mode tables, which share key names, from colliding in
                // Dictionary.Add.
                defaultValues = add(defaultValues, ConfigurationDefaultValues.init_mode_safemode(), "mode1");
                defaultValues = add(defaultValues, ConfigurationDefaultValues.init_mode_halfmode(), "mode2");
                defaultValues = add(defaultValues, ConfigurationDefaultValues.init_mode_fullmode(), "mode3");
                // safemode, halfmode, fullmode and torquemode land under mode1 to mode4 in that
                // order, so mode1.aileron.gain reads 0 and mode4.aileron.gain reads 80.
                defaultValues = add(defaultValues, ConfigurationDefaultValues.init_mode_torquemode(), "mode4");
            }            
            return defaultValues;
        }
        /// <summary>
        /// Returns a new dictionary and leaves both inputs unchanged. Keys from basedict are kept
        /// as they are, and keys from add are joined to addprefix with a dot: prefix "mode1" and
        /// key "aileron.gain" give "mode1.aileron.gain". Dictionary.Add throws ArgumentException
        /// when a prefixed key already exists in basedict, so merging the same table under the same
        /// prefix twice fails.
        /// </summary>
        public static Dictionary<string, long> add(Dictionary<string,long> basedict, Dictionary<string, long> add, string addprefix)
        {
            Dictionary<string, long> newdict = new Dictionary<string,long>();
            // Copies into newdict rather than adding to basedict, so the caller's dictionary is
            // never modified.
            foreach(KeyValuePair<string, long> p_base in basedict)
            {
                newdict.Add(p_base.Key, p_base.Value);
            }
            foreach(KeyValuePair<string, long> p_add in add)
            {
                // The dot is always added, so a null or empty addprefix produces keys like
                // ".version".
                newdict.Add(addprefix + "." + p_add.Key, p_add.Value);
            }
            return newdict;
        }

    }
}
