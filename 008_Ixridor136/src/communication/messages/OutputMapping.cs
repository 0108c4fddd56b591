namespace Ixridor_1_3_6.communication.messages
{
    /// <summary>
    /// Wing types as stored in system.wingtype (1 and 2 delta, 3 classic, 4 V-tail); NONE is no
    /// type chosen.
    /// </summary>
    public enum WingType
    {
        NONE = 0,
        VTAIL = 4
    }

    /// <summary>
    /// Servo output functions (system.rcout.N.function) that the setup assistant's servo checks
    /// look for: the aileron outputs and the tail outputs.
    /// </summary>
    public enum ServoFunction
    {
        AILERON = IxridorDevice.SERVO_FUNCTION_AILERON,
        FLAP = IxridorDevice.SERVO_FUNCTION_AILERON_1,
        AILERONFLAP = IxridorDevice.SERVO_FUNCTION_AILERON_2,
        ELEVATOR = IxridorDevice.SERVO_FUNCTION_ELEVATOR,
        RUDDER = IxridorDevice.SERVO_FUNCTION_RUDDER
    }

    /// <summary>
    /// Output functions written by the flaps checks: the inner flap pair, as the middle flap
    /// check writes MIDDLE_FLAPS_1/_2 to its pair.
    /// </summary>
    public class OutputMapping
    {
        public enum Function
        {
            FLP_I = IxridorDevice.SERVO_FUNCTION_INNER_FLAPS_1,
            FLP_I_AUX = IxridorDevice.SERVO_FUNCTION_INNER_FLAPS_2
        }
    }
}
