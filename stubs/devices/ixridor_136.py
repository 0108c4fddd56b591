"""Stand-in for the Ixridor application firmware 1.3.6 (not a real device), a mode module of ixridor.py.

Start it with `python3 stubs/devices/ixridor.py 1.3.6 [WS_7]` (WS_7, WS_9, WS_12, WS_16, with
"_MLINK" for the receiver variants). Layouts are those of the 1.3.6 plug-in's message classes
(008_Ixridor136/src/communication/messages), all little-endian, framing in ixridor.py:

  0x01 GETVERSION          -> 32 bytes: device u32, hw 1.0, bootloader 1.1, serial u32, options[8]
                              (byte 7 firmware type), software major/minor/patch u16, build date
  0x0A GETSTATUS           -> status v6, 142 bytes (uptime in 1/30 s, voltage/20, RC input,
                              servo outputs, gyro, error flags, servo output state)
  15   GETERRORLOG         -> error log v2, 10 bytes; 16 RESETERRORLOG clears it
  0x11 GETRAWRCINPUT       -> raw RC v1, 74 bytes (18 channels raw u16 and processed s16)
  11   GETCONFIG           -> system configuration v19, 403 bytes; 13 SAVECONFIG stores one
  21   GETMODE {ver 2, mode} -> flight mode 1..4, 52 bytes; 23 SAVEMODE stores one
  0x36 GET_SERVONAMES      -> servo names v1, 322 bytes (16 x 20); 0x37 SET_SERVONAMES stores them
  0x35 SETSINGLE_CONFIGVALUE {part, size, offset u16, data[4]} writes into the stored
                              configuration (part 0 system, 1..4 the flight modes)
  51/52 SETSETUPMODE/EXITSETUPMODE, 0x1E SERVO_OUTPUT_DISABLE {state}, 0x1B RCINPUT_CALIBRATION,
  0x1C RCSERVO_TRIM, 19 DIRECTSERVO_CONTROL: acknowledged with their own id; outputs and the servo
                              output state show in the status
  0x1D RECEIVERTUNNEL_START, 0x12 RESTART_APPLICATION: no answer (the link goes elsewhere)

It starts in the factory state (the 1.3.6 defaults, is_default 1). A set or save with another
layout version than this firmware's, a mode outside 1..4 and an unknown id get ERROR 0x09
{message id, error id u16, data u16}. Everything set is kept for the life of the process and
read back; nothing is written to disk.
"""
import math
import struct
import time

GETVERSION = 0x01
ERROR = 0x09
GETSTATUS = 0x0A
GETCONFIG, SAVECONFIG = 11, 13
GETERRORLOG, RESETERRORLOG = 15, 16
GETRAWRCINPUT = 0x11
RESTART_APPLICATION = 0x12
DIRECTSERVO_CONTROL = 19
GETMODE, SAVEMODE = 21, 23
RCINPUT_CALIBRATION = 0x1B
RCSERVO_TRIM = 0x1C
RECEIVERTUNNEL_START = 0x1D
SERVO_OUTPUT_DISABLE = 0x1E
SETSINGLE_CONFIGVALUE = 0x35
GET_SERVONAMES, SET_SERVONAMES = 0x36, 0x37
SETSETUPMODE, EXITSETUPMODE = 51, 52

CONFIG_VERSION, CONFIG_SIZE = 19, 403
MODE_VERSION, MODE_SIZE = 2, 52
STATUS_VERSION = 6
ERRORLOG_VERSION = 2
RAWRC_VERSION = 1
SERVONAMES_VERSION, SERVONAMES_SIZE = 1, 322
ERRORMODE_UNCONFIGURED = 0x40
CENTRE = 3000  # servo and RC pulse centre, 0.5 us units
# Factory state: the 1.3.6 defaults (the plug-in's ConfigurationDefaultValues) in the wire layout,
# is_default set. System configuration v19 (403 bytes), then the settings of modes 1..4 (49 bytes).
FACTORY_CONFIG = bytes.fromhex(
    "13000301010105000000000000000000000000000000000000010003000102120405050512121212121212121212050f"
    "b80bd80e98080110a465ff02b80bb80bd80e98080010a467ff02b80bb80bd80e98080010a468ff02b80bb80bd80e9808"
    "0010a469ff01d007b80bd80e98080010a466ff02b80bb80bd80e98080010a4ffff02b80bb80bd80e98080010a4ffff02"
    "b80bb80bd80e98080010a4ffff02b80bb80bd80e98080010a4ffff02b80bb80bd80e98080010a4ffff02b80bb80bd80e"
    "98080010a4ffff02b80bb80bd80e98080010a4ffff02b80bb80bd80e98080010a4ffff02b80bb80bd80e98080010a4ff"
    "ff02b80bb80bd80e98080010a4ffff02b80bb80bd80e98080010a4ffff02b80bd007d80e010000020000000000000000"
    "003232320000000000010002ffffffffff000f00000f00000f0000000000000000000000000000000000000000000000"
    "000000000001000001000001010101000001000001000001010101000001000001000001010101000001000001000001"
    "010101d007a00f00ff96005a0064005a006400")
FACTORY_MODES = [bytes.fromhex(h) for h in (
    "00000000640000000000000000006400000a00640000000000000000006400000a00640000000000000000006400000a"
    "00",
    "00000000641e001e1e401f0000001e3c000a00641e001e1e401f0000001e3c000a00641e001414401f000000283c000a"
    "00",
    "00000000641e001e1e10270000001e00000a00641e001e1e10270000001e00000a00641e0014141027000000283c000a"
    "00",
    "000000006450001e1e204e0000001e00000a006450001e1e204e0000001e00000a006450001e1e204e0000001e00000a"
    "00")]


class Mode:
    def __init__(self, device):
        self.device = device
        self.config = bytearray(FACTORY_CONFIG)
        self.modes = {m: bytearray(struct.pack("<HB", MODE_VERSION, m) + FACTORY_MODES[m - 1])
                      for m in range(1, 5)}
        self.servonames = bytearray(struct.pack("<H", SERVONAMES_VERSION)) + bytearray(SERVONAMES_SIZE - 2)
        self.errors = [0, 0, 1, 0]  # i2c, watchdog, brownout, rc input
        self.restart()

    def restart(self):
        self.started = time.time()
        self.servo_disable = 2  # all outputs on
        self.setup = None
        self.rc_out = [CENTRE] * 16

    def handle(self, msg_id, payload):
        if msg_id == GETVERSION:
            return GETVERSION, self.version()
        if msg_id == GETSTATUS:
            return GETSTATUS, self.status()
        if msg_id == GETERRORLOG:
            return GETERRORLOG, struct.pack("<H4H", ERRORLOG_VERSION, *self.errors)
        if msg_id == RESETERRORLOG:
            self.errors = [0, 0, 0, 0]
            return RESETERRORLOG, b""
        if msg_id == GETRAWRCINPUT:
            return GETRAWRCINPUT, struct.pack("<H18H18h", RAWRC_VERSION, *([CENTRE] * 18), *([0] * 18))
        if msg_id == GETCONFIG:
            return GETCONFIG, bytes(self.config)
        if msg_id == SAVECONFIG:
            return self.store(msg_id, payload, CONFIG_VERSION, CONFIG_SIZE, self.config)
        if msg_id == GETMODE:
            mode = payload[2] if len(payload) == 3 else 0
            if mode not in self.modes or payload[:2] != struct.pack("<H", MODE_VERSION):
                return self.error(msg_id, 2)
            return GETMODE, bytes(self.modes[mode])
        if msg_id == SAVEMODE:
            mode = payload[2] if len(payload) == MODE_SIZE else 0
            if mode not in self.modes:
                return self.error(msg_id, 2)
            return self.store(msg_id, payload, MODE_VERSION, MODE_SIZE, self.modes[mode])
        if msg_id == GET_SERVONAMES:
            return GET_SERVONAMES, bytes(self.servonames)
        if msg_id == SET_SERVONAMES:
            return self.store(msg_id, payload, SERVONAMES_VERSION, SERVONAMES_SIZE, self.servonames)
        if msg_id == SETSINGLE_CONFIGVALUE and len(payload) == 8:
            part, size, offset = struct.unpack_from("<BBH", payload)
            target = self.config if part == 0 else self.modes.get(part)
            if target is None or size > 4 or offset + size > len(target):
                return self.error(msg_id, 3)
            target[offset:offset + size] = payload[4:4 + size]
            return msg_id, b""
        if msg_id == SERVO_OUTPUT_DISABLE and len(payload) == 1:
            self.servo_disable = payload[0]
            return msg_id, b""
        if msg_id == SETSETUPMODE and len(payload) == 19:
            self.setup = bytes(payload)
            return msg_id, b""
        if msg_id == EXITSETUPMODE:
            self.setup = None
            return msg_id, b""
        if msg_id == DIRECTSERVO_CONTROL and len(payload) == 5:
            servo, relative, absolute = struct.unpack("<BhH", payload)
            if servo < 16:
                self.rc_out[servo] = absolute if absolute else CENTRE + relative
            return msg_id, b""
        if msg_id == RCSERVO_TRIM and len(payload) == 8:
            servo, _, _, position, _ = struct.unpack("<BBHHH", payload)
            if servo < 16:
                self.rc_out[servo] = position
            return msg_id, b""
        if msg_id == RCINPUT_CALIBRATION and len(payload) == 1:
            return msg_id, b""
        if msg_id in (RECEIVERTUNNEL_START, RESTART_APPLICATION):
            if msg_id == RESTART_APPLICATION:
                self.restart()
            return None
        return self.error(msg_id, 1)

    def store(self, msg_id, payload, version, size, target):
        if len(payload) != size or struct.unpack_from("<H", payload)[0] != version:
            return self.error(msg_id, 2)
        target[:] = payload
        return msg_id, b""

    def error(self, msg_id, error_id):
        return ERROR, struct.pack("<BHH", msg_id, error_id, 0)

    def version(self):
        major, minor, patch = (int(p) for p in self.device.version.split("."))
        return self.device.version_reply(self.device.firmware_type, major, minor, patch,
                                         (2017, 7, 25, 17, 42))

    def status(self):
        elapsed = time.time() - self.started
        gyro = [int(200 * math.sin(elapsed + axis)) for axis in range(3)]
        errormode = ERRORMODE_UNCONFIGURED if self.config[3] == 1 else 0
        rcin = [2000, CENTRE, 0, CENTRE, 0, CENTRE, 0] + [CENTRE] * 15  # throttle low, sticks centred
        return struct.pack("<HIhHH22h16HBB3h3h3ihBBBBBhhB4i",
                           STATUS_VERSION, int(elapsed * 30), 25, 100, 0, *rcin, *self.rc_out,
                           1, 1, *gyro, 0, 0, 0, 0, 0, 0, 500, errormode, self.servo_disable,
                           0, 0, 0, 0, 0, 0, 0, 0, 0, 0)
