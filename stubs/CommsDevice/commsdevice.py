#!/usr/bin/env python3
"""Stands in for the USB comms module (the radio base unit that reads the loggers) with loggers in
range. It opens a pseudo-terminal, publishes it for the USBClassLibrary stand-in, and answers the
line protocol that Valmebex.Phocus.PhocusComms speaks, from the state that commands set.

Start:  python3 commsdevice.py [--serial 0A-1B-2C] [--publish DIR] [--state FILE.json]
  Writes DIR/<serial>.device holding the instance path USB\\VID_16C0&PID_0433\\<serial> and the
  port path (DIR defaults to $USBCLASS_DEVICE_DIR, else <tmp>/usbclass-devices; the USBClassLibrary
  stand-in reads the same setting), then prints the pty path (the program's serial port) as the
  first line of stdout. Runs until SIGTERM/SIGINT, or until stdin closes when it is a pipe; then
  removes that file, which the program sees as the module being unplugged. Each received command is traced on stderr as
  "< command". The program opening the pty must run with LD_PRELOAD=bin/libptyshim.so.
  --state loads a JSON object {"config": {KEY: value}, "records": [{KEY: value}, ...]}.

Protocol: a command ends in \\r (a following \\n is ignored); it is "NAME" or "NAME=arguments",
NAME in any case. Reply lines end in \\r\\n: "KEY: value" lines, "%" information lines, and a last
line "*NNN TEXT" (200 = OK). A "~" line asks the program for a binary payload.

State: config (an ordered key/value store), records (a list of logger records, each an ordered
key/value store, with a read position) and the flash (pages of 264 bytes, erased to 0xFF).

The PhocusCore command set (configuration, logger records by radio, sound files) is in phocuscore.py.

Commands (handlers are in COMMANDS; new commands add an entry there):
  CFGWRITE=KEY,VALUE  stores VALUE under KEY (KEY upper-cased)            *204 without the comma
  CFGREAD             "KEY: value" for every key                          *213 NO LOG when empty
  CFGREAD=KEY         "KEY: value" for one key                            *205 PARAM BAD if unknown
  CFGCLEAR            empties the configuration
  RECRESET            sets the read position to the first record
  RECREAD             "% record i of n", then the record at the read position as "KEY: value"
                      lines, and advances; *213 NO LOG when there are no records, *215 END LOG when
                      all have been read
  RECCLEAR            empties the records
  DFREAD=N            "DATA: " and page N as 528 hex digits
  DFWRITE=N           "~", then takes 264 bytes as page N               *103 TIMEOUT if they stop
  CORDATARANGE=A,B    *200 OK, "~", then pages A to B inclusive, each as '#', page number high and
                      low byte, '=', 264 bytes, '~', 8-bit sum of the bytes; then 0xA3
  an empty line gets no reply (the program's wake-up); any other NAME gives *220 UNKNOWN COMMAND.
  A missing argument gives *204 PARAM OMITTED, a bad one *205 PARAM BAD; a command that cannot be
  carried out in the current state (such as /CORDL with no logger targeted) *203 FAILURE.
"""
import argparse
import array
import fcntl
import json
import os
import pty
import select
import signal
import stat
import sys
import tempfile
import termios
import time
import tty

PAGE_SIZE = 264
FLASH_PAGES = 4096
VID, PID = 0x16C0, 0x0433

RESULT_TEXT = {200: "OK", 103: "TIMEOUT", 203: "FAILURE", 204: "PARAM OMITTED", 205: "PARAM BAD",
               213: "NO LOG", 215: "END LOG", 220: "UNKNOWN COMMAND"}


class CommandError(Exception):
    def __init__(self, code):
        Exception.__init__(self, code)
        self.code = code


class CommsDevice:
    def __init__(self, fd, slave, state):
        self.fd = fd
        self.slave = slave
        self.pending = b""
        self.config = dict((k.upper(), str(v)) for k, v in state.get("config", {}).items())
        self.records = [dict((k.upper(), str(v)) for k, v in r.items()) for r in state.get("records", [])]
        self.read_position = 0
        self.flash = {}

    # --- serial I/O -------------------------------------------------------------------------------
    def write(self, data, unread_limit=1024):
        """Sends data in pieces of up to 512 bytes, each once the program has left at most
        unread_limit bytes unread; if it stops reading for 2 s, the rest is lost, as on a UART.
        A pty's input buffer must never fill: once full, Linux takes no more until its reader has
        drained it to 128 bytes, which stalls a reader that waits for a whole page."""
        if isinstance(data, str):
            data = data.encode("latin-1")
        deadline = time.monotonic() + 2.0
        unread = array.array("i", [0])
        while data:
            fcntl.ioctl(self.slave, termios.FIONREAD, unread)
            if unread[0] > unread_limit:
                if time.monotonic() > deadline:
                    return
                time.sleep(0.0005)
                continue
            n = os.write(self.fd, data[:512])
            data = data[n:]
            # Lets the kernel move what was written into the input buffer before it is measured.
            time.sleep(0.0005)

    def reply(self, line):
        self.write(line + "\r\n")

    def read_more(self, timeout):
        ready, _, _ = select.select([self.fd], [], [], timeout)
        if not ready:
            return False
        self.pending += os.read(self.fd, 4096)
        return True

    def read_command(self):
        """Returns the next command line, or None when nothing arrived within a second."""
        while b"\r" not in self.pending:
            if not self.read_more(1.0):
                return None
        line, self.pending = self.pending.split(b"\r", 1)
        return line.lstrip(b"\n").decode("latin-1").strip()

    def read_bytes(self, count, timeout):
        deadline = time.monotonic() + timeout
        while len(self.pending) < count:
            left = deadline - time.monotonic()
            if left <= 0 or not self.read_more(left):
                return None
        data, self.pending = self.pending[:count], self.pending[count:]
        return data

    # --- dispatch ---------------------------------------------------------------------------------
    def handle(self, line):
        name, _, arg = line.partition("=")
        handler = COMMANDS.get(name.strip().upper())
        code = 220
        if handler is not None:
            try:
                code = handler(self, arg.strip() if "=" in line else None)
                code = 200 if code is None else code
            except CommandError as e:
                code = e.code
            except Exception:
                # A command the module cannot carry out in its state fails; the module answers on.
                code = 203
        if code:
            self.reply("*%03d %s" % (code, RESULT_TEXT.get(code, "")))

    # --- helpers for handlers ---------------------------------------------------------------------
    @staticmethod
    def args(arg, count):
        if arg is None or arg == "":
            raise CommandError(204)
        parts = [p.strip() for p in arg.split(",", count - 1)]
        if len(parts) < count:
            raise CommandError(204)
        return parts

    @staticmethod
    def page_number(text):
        try:
            page = int(text)
        except ValueError:
            raise CommandError(205)
        if page < 0 or page >= FLASH_PAGES:
            raise CommandError(205)
        return page

    def page(self, number):
        return self.flash.get(number, b"\xff" * PAGE_SIZE)

    # --- configuration ----------------------------------------------------------------------------
    def cfgwrite(self, arg):
        key, value = self.args(arg, 2)
        self.config[key.upper()] = value

    def cfgread(self, arg):
        if arg:
            if arg.upper() not in self.config:
                raise CommandError(205)
            keys = [arg.upper()]
        else:
            if not self.config:
                raise CommandError(213)
            keys = list(self.config)
        for key in keys:
            self.reply("%s: %s" % (key, self.config[key]))

    def cfgclear(self, arg):
        self.config.clear()

    # --- logger records ---------------------------------------------------------------------------
    def recreset(self, arg):
        self.read_position = 0

    def recread(self, arg):
        if not self.records:
            raise CommandError(213)
        if self.read_position >= len(self.records):
            raise CommandError(215)
        record = self.records[self.read_position]
        self.read_position += 1
        self.reply("%% record %d of %d" % (self.read_position, len(self.records)))
        for key, value in record.items():
            self.reply("%s: %s" % (key, value))

    def recclear(self, arg):
        del self.records[:]
        self.read_position = 0

    # --- flash ------------------------------------------------------------------------------------
    def dfread(self, arg):
        page = self.page_number(self.args(arg, 1)[0])
        self.reply("DATA: " + self.page(page).hex().upper())

    def dfwrite(self, arg):
        page = self.page_number(self.args(arg, 1)[0])
        self.reply("~")
        data = self.read_bytes(PAGE_SIZE, 2.0)
        if data is None:
            self.pending = b""
            raise CommandError(103)
        self.flash[page] = data

    def cordatarange(self, arg):
        first, last = (self.page_number(p) for p in self.args(arg, 2))
        if last < first:
            raise CommandError(205)
        self.reply("*200 OK")
        self.write("~")
        # The program looks for '~' at the end of what it has read, so it must arrive on its own.
        time.sleep(0.2)
        for number in range(first, last + 1):
            data = self.page(number)
            # A frame goes whole, once the program has read the one before.
            self.write(bytes([ord("#"), number >> 8, number & 0xFF, ord("=")]) + data + b"~" + bytes([sum(data) & 0xFF]), 0)
        self.write(b"\xa3")
        return 0  # the result line has been sent


COMMANDS = {
    "": lambda dev, arg: 0,
    "CFGWRITE": CommsDevice.cfgwrite,
    "CFGREAD": CommsDevice.cfgread,
    "CFGCLEAR": CommsDevice.cfgclear,
    "RECRESET": CommsDevice.recreset,
    "RECREAD": CommsDevice.recread,
    "RECCLEAR": CommsDevice.recclear,
    "DFREAD": CommsDevice.dfread,
    "DFWRITE": CommsDevice.dfwrite,
    "CORDATARANGE": CommsDevice.cordatarange,
}

import phocuscore  # the PhocusCore command set
phocuscore.install(COMMANDS, CommsDevice, CommandError)


def main():
    parser = argparse.ArgumentParser(description="Comms module stand-in on a pseudo-terminal")
    parser.add_argument("--serial", default="0A-1B-2C")
    parser.add_argument("--publish", default=os.environ.get("USBCLASS_DEVICE_DIR") or os.path.join(tempfile.gettempdir(), "usbclass-devices"))
    parser.add_argument("--state")
    options = parser.parse_args()

    state = {}
    if options.state:
        with open(options.state) as f:
            state = json.load(f)

    master, slave = pty.openpty()
    tty.setraw(slave)  # the slave stays open here, so the program can close and reopen it
    port = os.ttyname(slave)
    device = CommsDevice(master, slave, state)

    os.makedirs(options.publish, exist_ok=True)
    published = os.path.join(options.publish, options.serial + ".device")
    with open(published + ".tmp", "w") as f:
        f.write("USB\\VID_%04X&PID_%04X\\%s\n%s\n" % (VID, PID, options.serial, port))
    os.replace(published + ".tmp", published)
    print(port, flush=True)

    watch_stdin = stat.S_ISFIFO(os.fstat(0).st_mode)

    def stop(*_):
        raise SystemExit(0)

    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    try:
        while True:
            ready, _, _ = select.select([sys.stdin, master] if watch_stdin else [master], [], [], 0.5)
            if sys.stdin in ready and not sys.stdin.readline():
                break
            if master in ready or b"\r" in device.pending:
                line = device.read_command()
                if line is not None:
                    print("< " + line, file=sys.stderr, flush=True)
                    device.handle(line)
    finally:
        if os.path.exists(published):
            os.remove(published)


if __name__ == "__main__":
    main()
