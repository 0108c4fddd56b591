#!/usr/bin/env python3
"""Stand-in for the current sensor ("SNPS...") and the cell sensor ("SNCS..."), not a real device.

Usage: python3 currentsensor.py [current|cell] [version]   (default: current 2.1)
A version of 0.0 starts the stand-in in its bootloader (firmware update only).

As 003's Device class talks to it (every byte is echoed by the base):
  "v"  -> "\\r<SNPS|SNCS> AV<version>\\rok" (the bootloader reports version 0.0)
  frames STX 0x02 | escaped(payload + chk) | ETX 0x03, chk = (sum of payload mod 256) ^ 0xFF,
  bytes 0x02/0x03/0x1B escaped as 0x1B, byte + 0x20; a frame with a bad checksum gets no answer.
    [0x12]            SETUP_READ -> frame [0x12] + settings (39 bytes current, 25 bytes cell)
    [0x14] + settings SETUP_SAVE -> stored, frame [0x14]; a wrong length gets no answer
    [0xF2]            jump to the bootloader, no answer
  bootloader ("v" reports 0.0): "p" starts programming; then each line (an Intel HEX record
  ":LLAAAATT<data>CC" ended by "\\n", record 00 data, 01 end) is checked and answered with one
  byte: 'G' for stored data, 'Z' for the end record, or 'E' and an error byte (1 not a record,
  2 bad checksum, 3 other record type). "x" starts the application when an image was completed;
  it reports the version the image holds after "<SNPS|SNCS> AV", as a firmware answering "v"
  would. The lines are checked as Intel HEX, the text format of such sensor images; tests write
  their own image files.
"""
import os
import struct
import sys

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from standin import StandIn, hex_record, image_version, main  # noqa: E402

STX, ETX, ESC = 0x02, 0x03, 0x1B
SETUP_READ, SETUP_SAVE, JUMP_BOOTLOADER = 0x12, 0x14, 0xF2

# Factory settings as the sensors ship them, in their wire layout (16-bit fields little-endian).
CURRENT_SETUP = struct.pack("<BBBBhhhBBBBhBBBBhhhhBBhhhBBB", 38, 16, 2, 0, 330, 80, 1, 255, 0, 3, 0,
                            600, 255, 32, 4, 0, 0, 1, 2200, 20, 255, 0, 2, 10, 100, 255, 0, 44)
CELL_SETUP = struct.pack("<BBBBhhhBBBBBBhhhBBB", 24, 16, 2, 0, 340, 80, 1, 255, 0, 255, 0,
                         255, 0, 2, 10, 100, 255, 0, 44)


def checksum(data):
    return (sum(data) & 0xFF) ^ 0xFF


def frame(payload):
    out = bytearray([STX])
    for byte in payload + bytes([checksum(payload)]):
        out += bytes([ESC, byte + 0x20]) if byte in (STX, ETX, ESC) else bytes([byte])
    return bytes(out + bytes([ETX]))


class CurrentSensor(StandIn):
    gap = 0  # requests are parsed byte by byte, so answer as soon as one is complete

    def __init__(self, kind="current", version="2.1"):
        super().__init__()
        self.prefix = "SNCS" if kind == "cell" else "SNPS"
        self.setup = CELL_SETUP if kind == "cell" else CURRENT_SETUP
        self.version = version
        self.bootloader = version.startswith("0.0")
        self.programming = False
        self.frame = None      # bytes of a frame being received, None outside a frame
        self.line = b""        # firmware line being received
        self.image = {}        # flashed bytes by address
        self.flashed = None    # the version in the image that the last end record completed

    @property
    def name(self):
        return self.prefix + " AV" + ("0.0" if self.bootloader else self.version)

    def handle(self, chunk):
        answer = b""
        for byte in chunk:
            answer += self.take(byte) or b""
        return answer or None

    def take(self, byte):
        if self.line:
            self.line += bytes([byte])
            if byte == ord("\n"):
                line, self.line = self.line.strip(), b""
                return self.flash(line) if self.programming else None
            return None
        if self.frame is not None:
            if byte == ETX:
                data, self.frame = self.frame, None
                return self.command(data)
            self.frame.append(byte)
            return None
        if byte == STX:
            self.frame = bytearray()
        elif byte == ord("v"):
            return self.probe_reply()
        elif self.bootloader and byte == ord(":"):
            self.line = b":"
        elif self.bootloader and byte == ord("p"):
            self.programming, self.image, self.flashed = True, {}, None
        elif self.bootloader and byte == ord("x") and self.flashed:
            self.version, self.bootloader, self.programming = self.flashed, False, False
        return None

    def command(self, data):
        payload = bytearray()
        escaped = False
        for byte in data:
            if escaped:
                payload.append((byte - 0x20) & 0xFF)
                escaped = False
            elif byte == ESC:
                escaped = True
            else:
                payload.append(byte)
        if len(payload) < 2 or checksum(payload[:-1]) != payload[-1] or self.bootloader:
            return None
        payload = bytes(payload[:-1])
        if payload[0] == SETUP_READ:
            return frame(bytes([SETUP_READ]) + self.setup)
        if payload[0] == SETUP_SAVE and len(payload) == 1 + len(self.setup):
            self.setup = payload[1:]
            return frame(bytes([SETUP_SAVE]))
        if payload[0] == JUMP_BOOTLOADER:
            self.bootloader, self.programming = True, False
        return None

    def flash(self, line):
        """Checks one Intel HEX record; data is stored, the end record completes the image."""
        answer = hex_record(line, self.image)
        if answer == b"Z":
            self.flashed = image_version(self.image, self.prefix)
        return answer

if __name__ == "__main__":
    main(CurrentSensor)
