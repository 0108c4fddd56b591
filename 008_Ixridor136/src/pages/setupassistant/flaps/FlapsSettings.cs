/*
 * Holds the CustomData keys and enum values that the flap setup pages write and read through the
 * shared setup frame. The pages use these so they agree on entry names and stored numbers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_3_6.pages.setupassistant.flaps
{
    public class FlapsSettings
    {
        

        public const string FlapsActivatedKey = "flaps_activated";
        public const string FlapsNoFinalConfigKey = "flaps_nofinalconfig";
        public const string FlapsTypeKey = "flaps_type";
        /// <summary>
        /// Explicit values start at 1, so a zero value matches no named type.
        /// </summary>
        public enum FlapsType
        {
            FLAPS4_SPOILER = 1,
            FLAPS4 = 2,
            FLAPS6 = 3
        };
        public const string FlapsControlKey = "flaps_control";
        /// <summary>
        /// The outer check pages and the pinout page accept SWITCH or SWITCH_PROPORTIONAL, while
        /// the flap calibration page requires PROPORTIONAL.
        /// </summary>
        public enum FlapsControl
        {
            SWITCH = 1,
            PROPORTIONAL = 2,
            SWITCH_PROPORTIONAL = 3
        };
        /// <summary>
        /// Holds the direction checkbox state for each flap pair; both outer check pages write the
        /// outer key on leaving.
        /// </summary>
        public const string FlapsOuterInvertedKey = "flaps_outer_inverted";
        public const string FlapsMiddleInvertedKey = "flaps_middle_inverted";
        public const string FlapsInnerInvertedKey = "flaps_inner_inverted";
        public const string ShowFlapsCalibrationKey = "show_flaps_calibration";
        public const string ShowSpoilerCalibrationKey = "show_spoiler_calibration";
        public const int FlapsProportionalUp = 20;
        public const int FlapsProportionalDown = 20;

    }
}
