"""Stand-in base for the serial devices (not a real device): a pseudo-terminal that behaves like
the devices' single-wire serial link.

A device stand-in subclasses StandIn, sets `name` (the id it reports to the "v" probe) and
overrides `handle(chunk)`. The base opens a pseudo-terminal, prints its path on the first line of
standard output (the plug-ins and tests open that path as a serial port), echoes every byte it
receives (the wire is shared, the code skips its own echo) and hands on what arrived as one chunk:
the bytes up to a pause of `gap` seconds. `handle` returns the answer bytes, or None for silence;
the chunk's echo goes out with its answer.
"""
import os
import re
import pty
import select
import sys
import termios
import tty


class StandIn:
    name = "DEVICE"
    gap = 0.02

    def __init__(self):
        self.master, self.slave = pty.openpty()
        tty.setraw(self.slave)
        attrs = termios.tcgetattr(self.slave)
        attrs[3] &= ~termios.ECHO
        termios.tcsetattr(self.slave, termios.TCSANOW, attrs)
        self.path = os.ttyname(self.slave)

    def probe_reply(self):
        """The answer to the "v" probe after its echo: "\\r<name>\\rok"."""
        return b"\r" + self.name.encode("latin-1") + b"\rok"

    def handle(self, chunk):
        """Answers a chunk; the base knows only the "v" probe."""
        if chunk == b"v":
            return self.probe_reply()
        return None

    def send(self, data):
        os.write(self.master, data)

    def serve(self):
        print(self.path, flush=True)
        buffer = b""
        while True:
            ready, _, _ = select.select([self.master], [], [], self.gap if buffer else None)
            if ready:
                try:
                    data = os.read(self.master, 4096)
                except OSError:
                    data = b""
                if data:
                    buffer += data
                    continue
            if buffer:
                chunk, buffer = buffer, b""
                # The single-wire echo leaves with the answer in one write: a plug-in that reads
                # once, shortly after sending, must not see the echo alone.
                self.send(chunk + (self.handle(chunk) or b""))


def hex_record(line, memory):
    """A loader's answer to one Intel HEX line of a firmware upload: b"G" stores a data record in
    memory (address -> byte), b"Z" ends the image, b"E" + code refuses the line (1 format,
    2 checksum, 3 record type)."""
    try:
        record = bytes.fromhex(line[1:].decode("ascii"))
    except ValueError:
        return b"E\x01"
    if len(record) < 5 or len(record) != record[0] + 5:
        return b"E\x01"
    if sum(record) & 0xFF:
        return b"E\x02"
    address, kind = (record[1] << 8) | record[2], record[3]
    if kind == 0x00:
        for i, byte in enumerate(record[4:-1]):
            memory[address + i] = byte
        return b"G"
    return b"Z" if kind == 0x01 else b"E\x03"


def image_version(memory, prefix):
    """The version text that a flashed image holds after "<prefix> AV", or None."""
    image = bytes(memory.get(a, 0xFF) for a in range(max(memory, default=-1) + 1))
    found = re.search(re.escape(prefix.encode()) + rb" AV([0-9][0-9.]*[0-9])", image)
    return found.group(1).decode("ascii") if found else None


def main(device_class):
    device = device_class(*sys.argv[1:])
    try:
        device.serve()
    except KeyboardInterrupt:
        pass
