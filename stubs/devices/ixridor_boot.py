"""Stand-in for the Ixridor bootloader (not a real device), a mode module of ixridor.py.

Start it with `python3 stubs/devices/ixridor.py boot [WS_7]`: the bootloader, holding a valid
application of the version that ixridor.py starts with (1.3.6), firmware type 0.

The version of a flashed image: a real image is the device maker's and can't be had. An image
made for this stand-in starts with the tag b"WSFW", then the firmware type (one byte, reported as
options byte 7) and major, minor, patch (u16 little-endian each). The stand-in reads the version
and type of a flashed image from there; an image without the tag holds no application it knows.

Messages (payloads little-endian, framing in ixridor.py):
  0x01 GETVERSION      -> 32 bytes: device u32, hw major/minor, bootloader 1.1, serial u32,
                          options[8], application major/minor/patch u16 (0xFFFF: none),
                          build year u16, month, day, hour, minute
  0x03 WRITEFLASH      {page u16, flags u8, data[page size]} -> {page u16, result u8}; a payload
                       that is not one page of this hardware (256 bytes) gets no answer
  0x04 ERASEFLASH      {page u16} -> {page u16, result u8}
  0x06 SETFLASHSIGN    {sign u8}: 0xA5 marks the flash valid; writing a page clears the mark
                       and the application's settings (it starts in its factory state)
  0x12 START_APPLICATION: starts the application when the mark is set and the image is tagged,
                       else the bootloader stays
"""
import struct

GETVERSION = 0x01
WRITEFLASH = 0x03
ERASEFLASH = 0x04
SETFLASHSIGN = 0x06
START_APPLICATION = 0x12

PAGESIZE = 256  # hardware 1.0
TAG = b"WSFW"


class Mode:
    def __init__(self, device):
        self.device = device
        self.pages = {}
        self.sign = 0xA5
        # What ships in the flash: the application ixridor.py was started with.
        major, minor, patch = (int(p) for p in device.version.split("."))
        self.pages[0] = struct.pack("<4sB3H", TAG, device.firmware_type, major, minor, patch)

    def image(self):
        """(type, major, minor, patch) of the application in flash, or None."""
        first = self.pages.get(0, b"")
        if first[:4] != TAG:
            return None
        return struct.unpack_from("<B3H", first, 4)

    def version_reply(self):
        image = self.image()
        built = (2026, 1, 15, 12, 0)
        return self.device.version_reply(*(image or (0, 0xFFFF, 0xFFFF, 0xFFFF)), built)

    def handle(self, msg_id, payload):
        if msg_id == GETVERSION:
            return GETVERSION, self.version_reply()
        if msg_id == WRITEFLASH:
            if len(payload) != 3 + PAGESIZE:
                return None
            page = payload[0] | payload[1] << 8
            self.pages[page] = payload[3:]
            self.sign = 0xFF
            self.device.modes = {"boot": self}  # a new application starts in its factory state
            return WRITEFLASH, payload[:2] + b"\0"
        if msg_id == ERASEFLASH and len(payload) == 2:
            self.pages.pop(payload[0] | payload[1] << 8, None)
            return ERASEFLASH, payload + b"\0"
        if msg_id == SETFLASHSIGN and len(payload) == 1:
            self.sign = payload[0]
            return None
        if msg_id == START_APPLICATION:
            image = self.image()
            if self.sign == 0xA5 and image:
                self.device.firmware_type = image[0]
                self.device.start_application("%d.%d.%d" % image[1:])
            return None
        return None
