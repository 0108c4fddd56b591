"""Application firmware 1.1.1 of the Ixridor stand-in (not a real device); ixridor.py loads it.

The 1.1.1 layouts are those of 005's message classes (all little-endian): the system
configuration (11 GETCONFIG / 13 SAVECONFIG, version 9, 290 bytes) in the order of
ConfigurationDefaultValues, the flight modes (21 GETMODE / 23 SAVEMODE, version 1, 46 bytes), the
status (0x0A, version 5, 128 bytes), the error log (15/16, version 2) and the raw RC input (0x11,
version 1). State is real: what is saved is read back; the error log counts and is reset.
A SAVECONFIG or SAVEMODE of another size or version is refused with ERROR (0x09).
"""
import struct

GETVERSION, ERROR, GETSTATUS, GETCONFIG, SAVECONFIG = 0x01, 0x09, 0x0A, 11, 13
GETERRORLOG, RESETERRORLOG, GETRAWRCINPUT, RESTART_APPLICATION = 15, 16, 0x11, 0x12
GETMODE, SAVEMODE, RCINPUT_CALIBRATION, SETSETUPMODE, EXITSETUPMODE = 21, 23, 0x1B, 51, 52
CONFIG_VERSION, MODE_VERSION, STATUS_VERSION, ERRORLOG_VERSION, RAWRC_VERSION = 9, 1, 5, 2, 1

INPUTS = ("throttle aileron elevator rudder mode_1_234 mode_234 gain_aileron gain_elevator "
          "gain_rudder flaps dflaps trimflight trim_aileron trim_elevator trim_rudder").split()
SERVO = [("middlepos", "h"), ("endpos_a", "h"), ("endpos_b", "h"), ("reverse", "B"),
         ("frequency", "H"), ("function", "B"), ("failsafe_type", "B"), ("failsafe_position", "H")]
SYSTEM = ([("version", "H"), ("wingtype", "B"), ("rcin_receivertype", "b")]
          + [("rcin_%s_reverse" % n, "B") for n in INPUTS]
          + [("rcin_startup_delay", "B"), ("rcin_allow_trim_with_modeswitch", "B")]
          + [("rcin_channelmapping.%s" % n, "B") for n in INPUTS]
          + [("rcin_modeswitch_delay_untilnewswitch", "B"), ("rcin_deadband", "B"),
             ("is_default", "B"), ("modeselect_on_error", "B"), ("modeselect_on_i2c_error", "B")]
          + [("rcout.%d.%s" % (i, n), f) for i in range(16) for n, f in SERVO]
          + [("rcout_differentiation", "b"), ("rcout_mix_aileron", "b"), ("rcout_mix_elevator", "b"),
             ("rcout_mix_rudder", "b"), ("rcout_mix_elevator_on_aileron", "b"),
             ("rcout_aileron_flaps_mode", "B"), ("rcout_aileron_flaps_speed", "B"),
             ("rcout_aileron_flaps", "h"), ("rcout_dflaps_mode", "B"), ("rcout_dflaps_speed", "B"),
             ("rcout_dflaps", "h"), ("rcout_dedicatedflaps_aileronmix", "b"),
             ("rcout_throttle_min", "H"), ("rcout_throttle_max", "H"), ("sensor_orientation", "B"),
             ("sensor_deadband", "H"), ("sensor_lowpass", "B"), ("sensor_aileron_invert", "B"),
             ("sensor_elevator_invert", "B"), ("sensor_rudder_invert", "B"), ("acc_0_null", "h"),
             ("acc_1_null", "h"), ("acc_2_null", "h"), ("rcout_mix_flaps_on_elevator", "b"),
             ("rcout_mix_dflaps_on_elevator", "b"), ("telemetry_type", "B")]
          + [("telemetry_addr_" + n, "B") for n in
             "voltage1 voltage2 state mode gain_aileron gain_elevator gain_rudder".split()])
PID = [("rc_dual_rate", "B"), ("gain", "B"), ("gain_channel", "B"), ("gain_p", "B"), ("gain_i", "B"),
       ("max_i", "I"), ("gain_d", "B"), ("gain_direct", "B"), ("decay", "B"), ("optimize", "B")]
MODE = ([("aileron_to_rudder_mix", "b"), ("aileron_flaps", "h"), ("dflaps", "h"),
         ("static_elevator_offset", "h")]
        + [("%s.%s" % (axis, n), f) for axis in ("aileron", "elevator", "rudder") for n, f in PID])


def layout(fields):
    return struct.Struct("<" + "".join(f for _, f in fields))


SYSTEM_S, MODE_S = layout(SYSTEM), layout(MODE)
# factory state: the device has never been configured (is_default 1)
FACTORY = {"version": CONFIG_VERSION, "wingtype": 3, "rcin_receivertype": 5, "is_default": 1,
           "rcin_allow_trim_with_modeswitch": 1, "rcin_modeswitch_delay_untilnewswitch": 5,
           "rcin_deadband": 15, "modeselect_on_error": 1, "modeselect_on_i2c_error": 1,
           "rcout_mix_aileron": 50, "rcout_mix_elevator": 50, "rcout_mix_rudder": 50,
           "rcout_aileron_flaps_speed": 10, "rcout_dflaps_speed": 10, "rcout_throttle_min": 2000,
           "rcout_throttle_max": 3800, "sensor_orientation": 1, "sensor_lowpass": 2,
           "telemetry_type": 1, "telemetry_addr_voltage2": 2, "telemetry_addr_state": 255,
           "telemetry_addr_mode": 255, "telemetry_addr_gain_aileron": 255,
           "telemetry_addr_gain_elevator": 255, "telemetry_addr_gain_rudder": 255}
FACTORY.update(("rcin_channelmapping." + n, c) for n, c in zip(INPUTS, (3, 0, 1, 2, 18, 4, 5, 5, 5)))
FACTORY.update(("rcin_channelmapping." + n, 18) for n in INPUTS[9:])
for i, function in enumerate([101, 103, 104, 105, 102] + [255] * 11):
    FACTORY.update({"rcout.%d.middlepos" % i: 3000, "rcout.%d.endpos_a" % i: 3800,
                    "rcout.%d.endpos_b" % i: 2200, "rcout.%d.frequency" % i: 42000,
                    "rcout.%d.function" % i: function, "rcout.%d.failsafe_type" % i: 2,
                    "rcout.%d.failsafe_position" % i: 3000})
FACTORY_MODE = {"%s.%s" % (axis, n): 100 for axis in ("aileron", "elevator", "rudder")
                for n in ("rc_dual_rate", "gain_direct")}
# the device numbers of VersionHelper (7, 9, 12, 16 servos; M-LINK variants are one higher)
def pack(fields, packer, values):
    return packer.pack(*(values.get(name, 0) for name, _ in fields))


class Mode:
    def __init__(self, device):
        self.device = device
        self.system = pack(SYSTEM, SYSTEM_S, FACTORY)
        self.modes = {m: pack(MODE, MODE_S, FACTORY_MODE) for m in range(1, 5)}
        self.errors = [0, 0, 1, 0]  # i2c, watchdog, brownout (the power-up), rc input
        self.setup = None
        self.uptime = 0

    def version(self):
        return self.device.version_reply(self.device.firmware_type, 1, 1, 1, (2017, 4, 6, 17, 33))

    def status(self):
        self.uptime += 1
        rc_out = [struct.unpack_from("<h", self.system, 41 + 13 * i)[0] for i in range(16)]
        rcin = [3000, 3000, 0, 3000, 0, 3000, 0] + [3000] * 11  # raw, raw and processed per axis
        values = ([STATUS_VERSION, self.uptime, 25, 8200, 0] + rcin + rc_out + [1] + [0] * 6
                  + [0] * 3 + [10, 0, 0, 0, 0, 0] + [0] * 4)
        return struct.pack("<HIhHH18h16HB6h3ihBBBBB4i", *values)

    def refuse(self, msg_id, error=1):
        return (ERROR, struct.pack("<BHH", msg_id, error, 0))

    def handle(self, msg_id, payload):
        if msg_id == GETVERSION:
            return (GETVERSION, self.version())
        if msg_id == GETSTATUS:
            return (GETSTATUS, self.status())
        if msg_id == GETCONFIG:
            return (GETCONFIG, self.system)
        if msg_id == SAVECONFIG:
            if len(payload) != SYSTEM_S.size or struct.unpack_from("<H", payload)[0] != CONFIG_VERSION:
                return self.refuse(msg_id)
            self.system = bytes(payload)
            return (SAVECONFIG, b"")
        if msg_id == GETMODE:
            version, mode = struct.unpack_from("<HB", payload)
            if version != MODE_VERSION or mode not in self.modes:
                return self.refuse(msg_id)
            return (GETMODE, struct.pack("<HB", MODE_VERSION, mode) + self.modes[mode])
        if msg_id == SAVEMODE:
            if len(payload) != 3 + MODE_S.size:
                return self.refuse(msg_id)
            version, mode = struct.unpack_from("<HB", payload)
            if version != MODE_VERSION or mode not in self.modes:
                return self.refuse(msg_id)
            self.modes[mode] = bytes(payload[3:])
            return (SAVEMODE, b"")
        if msg_id == GETERRORLOG:
            return (GETERRORLOG, struct.pack("<5H", ERRORLOG_VERSION, *self.errors))
        if msg_id == RESETERRORLOG:
            self.errors = [0, 0, 0, 0]
            return (RESETERRORLOG, b"")
        if msg_id == GETRAWRCINPUT:
            return (GETRAWRCINPUT, struct.pack("<H18H18h", RAWRC_VERSION, *([3000] * 18 + [0] * 18)))
        if msg_id in (RCINPUT_CALIBRATION, SETSETUPMODE, EXITSETUPMODE):
            self.setup = payload if msg_id == SETSETUPMODE else None
            return (msg_id, b"")
        if msg_id == RESTART_APPLICATION:
            return None
        return self.refuse(msg_id, 2)
