#!/usr/bin/env python3
"""Stand-in for a COM port with no device on it (not a real device): the interface echoes what the
PC sends (single-wire link), but nothing answers, not even the "v" probe.

Usage: python3 nodevice.py
"""
import os
import sys

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from standin import StandIn, main  # noqa: E402


class NoDevice(StandIn):
    def handle(self, chunk):
        return None


if __name__ == "__main__":
    main(NoDevice)
