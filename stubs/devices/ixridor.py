#!/usr/bin/env python3
"""Stand-in for the Ixridor flight controller ("WS..." devices), not a real device.

Usage: python3 ixridor.py [boot|1.1.1|1.3.6] [device name]   (default: 1.3.6, WS_7)

Framing as the plug-ins use it, both ways: CB id lenLo lenHi crc payload, where crc is the
1-Wire CRC-8 (reflected poly 0x8C) over the header with the crc slot at 0, then the payload.
A frame with a bad CRC gets no answer. GETDEVICEMODE (0x00) answers 0 in bootloader mode and 1
in application mode. Everything else goes to the mode module that runs now:
  ixridor_boot.py   the bootloader (version, flash write/erase/sign, start application)
  ixridor_111.py    application firmware 1.1.1
  ixridor_136.py    application firmware 1.3.6
Each module has a class Mode(device) with handle(msg_id, payload) returning a list of
(id, payload) answers, one (id, payload) answer, or None for silence. A module switches modes
with device.start_bootloader() or device.start_application(version); a version without a module
answers only GETDEVICEMODE, GETVERSION and START_BOOTLOADER.
"""
import importlib
import os
import struct
import sys

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from standin import StandIn, main  # noqa: E402

SYNC = 0xCB
GETDEVICEMODE = 0x00
GETVERSION = 0x01
START_BOOTLOADER = 0x02
DEVICE_CODES = {"7": 1, "9": 3, "12": 5, "16": 7}  # VersionHelper's device table; M-LINK one higher


def crc8(data, crc=0):
    for byte in data:
        crc ^= byte
        for _ in range(8):
            crc = (crc >> 1) ^ 0x8C if crc & 1 else crc >> 1
    return crc


def frame(msg_id, payload=b""):
    header = bytes([SYNC, msg_id, len(payload) & 0xFF, len(payload) >> 8, 0])
    crc = crc8(payload, crc8(header))
    return header[:4] + bytes([crc]) + payload


class Ixridor(StandIn):
    def __init__(self, mode="1.3.6", name="WS_7"):
        super().__init__()
        self.name = name
        # The unit's identity, the same in the bootloader and the application.
        digits = "".join(c for c in name if c.isdigit())
        self.code = DEVICE_CODES.get(digits, 1) + (1 if "MLINK" in name.upper() else 0)
        self.serial = 0x00A10000 + self.code
        self.buffer = b""
        self.modes = {}
        self.version = mode if mode != "boot" else "1.3.6"
        self.firmware_type = 0  # options byte 7 of the version reply
        self.bootloader = mode == "boot"

    def mode(self):
        key = "boot" if self.bootloader else self.version.replace(".", "")
        if key not in self.modes:
            try:
                self.modes[key] = importlib.import_module("ixridor_" + key).Mode(self)
            except ModuleNotFoundError:
                self.modes[key] = None  # an application without a module: version only
        return self.modes[key]

    def version_reply(self, firmware_type, major, minor, patch, built):
        """GETVERSION, 32 bytes: device u32, hardware 1.0, bootloader 1.1, serial u32, options[8]
        (byte 7 the firmware type), major/minor/patch u16, build year u16, month, day, hour,
        minute."""
        options = bytes(7) + bytes([firmware_type])
        return struct.pack("<IBBBBI8s3HHBBBB", self.code, 1, 0, 1, 1, self.serial, options,
                           major, minor, patch, *built)

    def start_bootloader(self):
        self.bootloader = True

    def start_application(self, version=None):
        if version:
            self.version = version
        self.bootloader = False

    def handle(self, chunk):
        self.buffer += chunk
        if self.buffer == b"v":
            self.buffer = b""
            return self.probe_reply()
        out = b""
        while True:
            start = self.buffer.find(bytes([SYNC]))
            if start < 0:
                self.buffer = b""
                break
            self.buffer = self.buffer[start:]
            if len(self.buffer) < 5:
                break
            length = self.buffer[2] | (self.buffer[3] << 8)
            if len(self.buffer) < 5 + length:
                break
            header, payload = self.buffer[:5], self.buffer[5:5 + length]
            self.buffer = self.buffer[5 + length:]
            if crc8(payload, crc8(header[:4] + b"\0")) != header[4]:
                continue  # a corrupt frame is not answered
            for msg_id, data in self.answer(header[1], payload):
                out += frame(msg_id, data)
        return out or None

    def answer(self, msg_id, payload):
        if msg_id == GETDEVICEMODE:
            return [(GETDEVICEMODE, bytes([0 if self.bootloader else 1]))]
        if msg_id == START_BOOTLOADER and not self.bootloader:
            self.start_bootloader()
            return []
        mode = self.mode()
        if mode is None and msg_id == GETVERSION:  # any application tells its version
            version = (int(p) for p in self.version.split("."))
            built = (2026, 1, 15, 12, 0)
            return [(GETVERSION, self.version_reply(self.firmware_type, *version, built))]
        result = mode.handle(msg_id, payload) if mode else None
        if result is None:
            return []
        return result if isinstance(result, list) else [result]


if __name__ == "__main__":
    main(Ixridor)
