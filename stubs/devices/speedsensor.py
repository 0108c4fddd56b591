#!/usr/bin/env python3
"""Stand-in for the airspeed sensor ("SNAS..." devices, plug-in 009), not a real device.

Usage: python3 speedsensor.py [version|boot]   (default 2.1; "boot" starts in the loader)

Application mode, as 009's Device class talks to it:
  "v"                      -> "\\rSNAS AV<version>\\rok" (after the echo)
  framed requests          STX | esc(payload + cs) | ETX, esc: 02/03/1B -> 1B, b+0x20,
                           cs = (sum of payload) & 0xFF ^ 0xFF; a bad cs gets no answer
  0x12 SETUP_READ          -> [0x12] + the 49-byte setup held now
  0x14 SETUP_SAVE + 49 B   -> stored, acknowledged with [0x14]
  0x20 STATUS_READ         -> [0x20] + 8 slots {u8 id, u8 class, i16 LE data}: speed, speed max,
                           height, height max, vario, vario max, Uext, Uext min; data = value << 1
                           with the alarm bit (a threshold of the setup crossed) as bit 0;
                           -32768 = not measured (Uext); ids come from the setup
  0xF2 jump to loader      no answer; the loader runs
Loader mode ("v" reports version 0.0): "p" starts programming; then each line (an Intel HEX
record, ended by "\\n") is checked and answered "G", the end record "Z", a bad one "E" + code
(1 format, 2 checksum, 3 record type); "x" starts the application when an image was completed.
The application reports the version that its image holds after "SNAS AV" (up to NUL or CR).
"""
import os
import struct
import sys

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from standin import StandIn, hex_record, image_version, main  # noqa: E402

STX, ETX, ESC = 0x02, 0x03, 0x1B
SETUP_READ, SETUP_SAVE, STATUS_READ, JUMP_BOOTLOADER = 0x12, 0x14, 0x20, 0xF2

# The 49-byte setup: (name, struct code) in wire order, 16-bit values little-endian.
SETUP = [("size", "B"), ("version", "B"), ("ID_Speed", "B"), ("sel_Speed", "B"),
         ("threshold_maxSpeed", "h"), ("threshold_minSpeed", "h"), ("threshold_minSpdOff", "h"),
         ("tubeType", "h"), ("ID_SpeedMax", "B"), ("sel_SpeedMax", "B"), ("ID_SpeedTest", "B"),
         ("sel_SpeedTest", "B"), ("placeholder1", "h"), ("ID_Hoehe", "B"), ("sel_Hoehe", "B"),
         ("threshold_maxHoehe", "h"), ("threshold_minHoehe", "h"), ("ID_HoeheOpt", "B"),
         ("sel_HoeheOpt", "B"), ("ID_Vario", "B"), ("sel_Vario", "B"), ("VarioIntTime", "h"),
         ("SelfDecline", "h"), ("threshold_maxDecline", "h"), ("ID_VarioMax", "B"),
         ("sel_VarioMax", "B"), ("TekValue", "h"), ("ID_PressureVal", "B"),
         ("sel_PressureVal", "B"), ("ID_Tempval", "B"), ("sel_Tempval", "B"), ("ID_Uext", "B"),
         ("sel_Uext", "B"), ("threshold_minUext", "h"), ("ID_UextOpt", "B"), ("sel_UextOpt", "B"),
         ("checksum_dummy", "B")]
SETUP_FORMAT = "<" + "".join(code for _, code in SETUP)
OFF = -32768  # threshold off / value not measured


def checksum(data):
    return (sum(data) & 0xFF) ^ 0xFF


def frame(payload):
    body = bytearray()
    for b in payload + bytes([checksum(payload)]):
        body += bytes([ESC, b + 0x20]) if b in (STX, ETX, ESC) else bytes([b])
    return bytes([STX]) + bytes(body) + bytes([ETX])


class SpeedSensor(StandIn):
    gap = 0  # answer as soon as a request is complete: the plug-in reads "v" 10 ms after sending

    def __init__(self, version="2.1"):
        super().__init__()
        self.version = None if version == "boot" else version
        self.setup = dict(size=49, version=1, ID_Speed=5, ID_SpeedMax=255, ID_SpeedTest=255,
                          ID_Hoehe=7, ID_HoeheOpt=255, ID_Vario=6, ID_VarioMax=255,
                          ID_PressureVal=255, ID_Tempval=255, ID_Uext=255, ID_UextOpt=255,
                          threshold_maxSpeed=2000, threshold_minSpeed=200, threshold_minSpdOff=150,
                          threshold_maxHoehe=200, threshold_minHoehe=0, VarioIntTime=20,
                          SelfDecline=10, threshold_maxDecline=-10, TekValue=100,
                          threshold_minUext=OFF)
        for name, _ in SETUP:
            self.setup.setdefault(name, 0)
        # What the sensor measures: speed 0.1 km/h, height m, vario 0.1 m/s; maxima kept since start.
        self.speed, self.height, self.vario = 1234, 56, -15
        self.speed_max, self.height_max, self.vario_max = 1234, 56, -15
        self.rx = b""
        self.programming = False
        self.memory = {}
        self.flashed = None  # the version of the image completed by the last end record

    @property
    def name(self):
        return "SNAS AV" + (self.version or "0.0")

    def handle(self, chunk):
        self.rx += chunk
        answer = b""
        while self.rx:
            step = self.loader_step() if self.version is None else self.application_step()
            if step is None:
                break  # wait for the rest of a frame or line
            answer += step
        return answer or None

    # application ------------------------------------------------------------------------------
    def application_step(self):
        first = self.rx[0]
        if first == ord("v"):
            self.rx = self.rx[1:]
            return self.probe_reply()
        if first != STX:
            self.rx = self.rx[1:]
            return b""
        end = self.rx.find(bytes([ETX]))
        if end < 0:
            return None
        raw, self.rx = self.rx[1:end], self.rx[end + 1:]
        data, i = bytearray(), 0
        while i < len(raw):
            if raw[i] == ESC and i + 1 < len(raw):
                i += 1
                data.append((raw[i] - 0x20) & 0xFF)
            else:
                data.append(raw[i])
            i += 1
        if len(data) < 2 or checksum(data[:-1]) != data[-1]:
            return b""
        return self.command(bytes(data[:-1]))

    def command(self, payload):
        cmd, body = payload[0], payload[1:]
        if cmd == SETUP_READ:
            values = [self.setup[name] for name, _ in SETUP]
            return frame(bytes([SETUP_READ]) + struct.pack(SETUP_FORMAT, *values))
        if cmd == SETUP_SAVE and len(body) == struct.calcsize(SETUP_FORMAT):
            self.setup = dict(zip((n for n, _ in SETUP), struct.unpack(SETUP_FORMAT, body)))
            return frame(bytes([SETUP_SAVE]))
        if cmd == STATUS_READ:
            return frame(bytes([STATUS_READ]) + self.status())
        if cmd == JUMP_BOOTLOADER:
            self.version = None
            self.programming = False
        return b""

    def alarm(self, value, high=None, low=None, low_from=None):
        s = self.setup
        if high and s[high] != OFF and value > s[high]:
            return 1
        active = low_from is None or s[low_from] == OFF or value > s[low_from]
        return int(bool(low and s[low] != OFF and value < s[low] and active))

    def status(self):
        s = self.setup
        slots = [
            (s["ID_Speed"], 4, self.speed, self.alarm(self.speed, "threshold_maxSpeed",
                                                      "threshold_minSpeed", "threshold_minSpdOff")),
            (s["ID_SpeedMax"], 4, self.speed_max, 0),
            (s["ID_Hoehe"], 8, self.height, self.alarm(self.height, "threshold_maxHoehe",
                                                       "threshold_minHoehe")),
            (s["ID_HoeheOpt"], 8, self.height_max, 0),
            (s["ID_Vario"], 3, self.vario, self.alarm(self.vario, low="threshold_maxDecline")),
            (s["ID_VarioMax"], 3, self.vario_max, 0),
            (s["ID_Uext"], 1, None, 0),
            (s["ID_UextOpt"], 1, None, 0),
        ]
        out = b""
        for msb_id, msb_class, value, alarm in slots:
            data = OFF if value is None else (value << 1) | alarm
            out += struct.pack("<BBh", msb_id, msb_class, data)
        return out

    # loader -----------------------------------------------------------------------------------
    def loader_step(self):
        first = self.rx[:1]
        if first == b":":
            end = self.rx.find(b"\n")
            if end < 0:
                return None
            line, self.rx = self.rx[:end].strip(), self.rx[end + 1:]
            return self.record(line) if self.programming else b""
        self.rx = self.rx[1:]
        if first == b"v":
            return self.probe_reply()
        if first == b"p":
            self.programming, self.memory, self.flashed = True, {}, None
        elif first == b"x" and self.flashed:
            self.version, self.programming = self.flashed, False
        return b""

    def record(self, line):
        answer = hex_record(line, self.memory)
        if answer == b"Z":
            self.flashed = image_version(self.memory, "SNAS")
        return answer

if __name__ == "__main__":
    main(SpeedSensor)
