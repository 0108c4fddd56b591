#!/usr/bin/env python3
"""Stand-in for the MSB expert speed controller ("ERSC"), not a real device.

Usage: python3 msbexpert.py [type] [version]   (default: type 60, version 1.0)

Unframed single bytes, read as they arrive (no pause needed between commands):
  'v'   -> "ERSC", a space, then three raw bytes: type, major, minor (DeviceFinder sees "vERSC"
           with the echo; 012's Device reads byte 6 as the type and bytes 7.8 as the version in hex).
  0x02  -> the 39 settings bytes, then their sum mod 256.
  0x03  -> followed by 39 settings bytes and their sum mod 256: stored and answered 0x00 when the
           sum matches, else answered 0x01 and nothing is stored. A save frame left incomplete for
           half a second is dropped.
The settings live in memory for as long as the stand-in runs.
"""
import os
import sys
import time

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from standin import StandIn, main  # noqa: E402

SIZE = 39
SETUP_READ = 0x02
SETUP_SAVE = 0x03


class MSBExpert(StandIn):
    name = "ERSC"
    gap = 0.001  # 012 reads the 'v' answer 10 ms after sending it

    def __init__(self, device_type="60", version="1.0"):
        super().__init__()
        self.device_type = int(device_type)
        self.version = [int(part, 16) for part in version.split(".")]
        self.settings = bytearray(SIZE)
        # Factory state: telemetry addresses off (255), gear ratio 1.00, two poles, 100 % max brake.
        for offset in (10, 15, 16, 17, 18, 21, 22, 26):
            self.settings[offset] = 255
        self.settings[23] = 2
        self.settings[24] = 100
        self.settings[32] = 100
        self.frame = None  # bytes of a save frame being received
        self.last = 0.0

    def handle(self, chunk):
        now = time.monotonic()
        if self.frame is not None and now - self.last > 0.5:
            self.frame = None
        self.last = now
        answer = b""
        for byte in chunk:
            if self.frame is not None:
                self.frame.append(byte)
                if len(self.frame) == SIZE + 1:
                    data, self.frame = self.frame, None
                    if sum(data[:SIZE]) % 256 == data[SIZE]:
                        self.settings[:] = data[:SIZE]
                        answer += b"\x00"
                    else:
                        answer += b"\x01"
            elif byte == ord("v"):
                answer += b"ERSC " + bytes([self.device_type] + self.version)
            elif byte == SETUP_READ:
                answer += bytes(self.settings) + bytes([sum(self.settings) % 256])
            elif byte == SETUP_SAVE:
                self.frame = bytearray()
        return answer


if __name__ == "__main__":
    main(MSBExpert)
