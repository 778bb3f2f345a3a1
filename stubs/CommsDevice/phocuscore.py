"""The PhocusCore command set of the comms module stand-in (commsdevice.py loads it).

A command that starts with "/" is for the module itself; one without it is relayed by radio to the
targeted logger. A trailing "?" asks for the current values. Arguments follow "=" separated by
commas ("$," inside a value is an escaped comma); the Extended form writes "index:value".

State added to commsdevice's: the settings of each configuration command, kept per selected product
(CFGPRODUCT), the module's clock, mode and target, its file store of recordings, and the loggers in
radio range. --state may hold "version" (the module's firmware) and "loggers": [{"serial": "1A2B",
"version": "2.0", "in_range": true, "records": [{KEY: value}], "recordings": [{"time":
"dd/MM/yy HH:mm:ss", "sample_rate": 8000, "noise": [int16...], "radio": [int16...]}]}].

Commands: MODE, CHG, TARGET, AUTOWAKE, WAKE, STAYAWAKE, LI, FIND, RTC, RECDL, FSCLEAR, FSDIR,
CORDL, CORDUMP, CORMETA, CFG (summary), CFGRESET, CFGCLEAR (also every product), CFGPRODUCT,
CFGEPOCH, CFGSCHED, CFGMISC, CFGCOR, CFGDRIVEBY, CFGWEEK, COMMSCFG, CFGMDM, CFGMDMSCH, CFGMDMRETRY,
CFGREPORT, CFGHTTP, CFGSYNC, CFGMDMRESET, CFGHTTPRESET, SCRIPTLOAD (takes the script as payload),
CFGWRITE without arguments (writes the settings to the targeted logger), RESET.
CORDUMP sends the samples as hex in "DATA n" lines, at most 120 of them (the client's limit).
Failures: *155 when the targeted logger does not wake, *153 when a relayed command gets no answer.
"""
import datetime
import re

TIME_FORMAT = "%d/%m/%y %H:%M:%S"

# The reply key of each position of a configuration command's arguments.
FIELDS = {
    "CFGEPOCH": ["EPOCH LENGTH", "MAX EPOCHS/DAY", "OUTLIER THRESH", "TH2", "TH3", "TH4"],
    "CFGSCHED": ["EPOCH 1 HOUR", "EPOCH 1 MINUTE", "EPOCH 2 HOUR", "EPOCH 2 MINUTE", "EPOCH 3 HOUR", "EPOCH 3 MINUTE", "RECORD ALL"],
    "CFGMISC": ["CONFIG GUID", "NAME", "RECORD AFTER EPOCH 1", "ROL THRESH"],
    "CFGCOR": ["NOISE SECS", "RADIO SECS", "FM FREQ"],
    "CFGDRIVEBY": ["ENABLE", "START HOUR", "START MINUTE", "END HOUR", "END MINUTE", "TX INTERVAL"],
    "CFGWEEK": ["DAYS"],
    "COMMSCFG": ["LCD LANGUAGE", "TIMEZONE HRS", "TIMEZONE MINS", "COMMISSIONING DELAY", "ROP", "AUTO DOWNLOAD THRESH", "RESERVED 6", "RESERVED 7", "GPS LOCK", "GPS SATS"],
    "CFGMDM": ["HOST NUMBER", "ALARM NUMBER", "ROAMING REG TIMEOUT", "HOME REG TIMEOUT", "COMM NUMBER"],
    "CFGMDMSCH": ["REPORT TYPE", "PERIOD", "DAY", "MONTH", "YEAR", "HTTP", "SMS"],
    "CFGMDMRETRY": ["RETRIES", "DELAY MINS"],
    "CFGREPORT": ["ENABLE", "HOUR", "MINUTE", "PERIOD MINS"],
    "CFGHTTP": ["ENABLE", "IP TIMEOUT", "TRANSACTION", "RESPONSE", "PORT", "DOMAIN", "PATH", "NOISE RATE", "NOISE DEPTH", "RADIO RATE", "RADIO DEPTH"],
    "CFGSYNC": ["DOMAIN", "DST ADJUST", "OFFSET", "DAY", "MONTH", "YEAR"],
}


class PhocusState:
    def __init__(self, state):
        self.version = str(state.get("version", "2.0"))
        self.product = ""
        self.products = {"": {}}
        self.clock_offset = None            # module clock - real time, None until set
        self.mode = 0
        self.target = None
        self.awake = False
        self.files = []                      # [serial, time text, sample rate, noise, radio]
        self.scripts = {}
        self.loggers = {}
        for logger in state.get("loggers", []):
            serial = int(str(logger["serial"]), 16)
            self.loggers[serial] = {
                "version": str(logger.get("version", "2.0")),
                "in_range": logger.get("in_range", True),
                "records": [dict((k.upper(), str(v)) for k, v in r.items()) for r in logger.get("records", [])],
                "recordings": list(logger.get("recordings", [])),
                "settings": {},
                "clock": None,
            }

    @property
    def settings(self):
        return self.products.setdefault(self.product, {})


def unescape(value):
    return value.replace("$$", "\1").replace("\0", ",").replace("$>", "\r\n").replace("$0", "").replace("\1", "$")


def split_args(arg):
    values = [unescape(v) for v in arg.replace("$$", "\1").replace("$,", "\0").replace("\1", "$$").split(",")] if arg else []
    if values and all(re.match(r"^\d+:", v) for v in values):
        return dict((int(v.split(":", 1)[0]), v.split(":", 1)[1]) for v in values)
    return dict(enumerate(values))


def install(commands, device_class, error_class):
    """Adds the PhocusCore commands to commsdevice's table and its dispatch."""
    base_handle = device_class.handle
    base_init = device_class.__init__
    base_cfgwrite = commands["CFGWRITE"]
    base_cfgclear = commands["CFGCLEAR"]

    def init(self, *args):
        base_init(self, *args)
        self.phocus = PhocusState(args[-1])

    def handle(self, line):
        relayed = not line.startswith("/")
        self.relayed = relayed
        line = line.lstrip("/")
        name, sep, arg = line.partition("=")
        self.query = name.endswith("?")
        name = name.rstrip("?")
        if relayed and name.strip().upper() in RELAYED and not self.phocus_logger_answers():
            self.reply("*153 RX TIMEOUT")
            return
        base_handle(self, name + sep + arg)

    def logger(self):
        return self.phocus.loggers.get(self.phocus.target)

    def phocus_logger_answers(self):
        return self.phocus.awake and self.phocus_logger() is not None

    def fail(code):
        raise error_class(code)

    def setting(self, command, arg):
        if self.query:
            values = self.phocus.settings.get(command, {})
            for index, key in enumerate(FIELDS[command]):
                self.reply("%s: %s" % (key, values.get(index, "")))
            if command == "CFGMDM":
                sch = self.phocus.settings.get("CFGMDMSCH", {})
                if sch:
                    self.reply("TX START DATE: %02d/%02d/%02d" % (int(sch[2]), int(sch[3]), int(sch[4])))
                    self.reply("TX FLAGS: %s" % ("HTTP" if sch.get(5) == "1" else "SMS"))
            if command == "CFGSCHED":
                flags = []
                if values.get(6) == "1":
                    flags.append("RUN_ALL")
                if self.phocus.settings.get("CFGDRIVEBY", {}).get(0) == "1":
                    flags.append("DRIVEBY")
                self.reply("FLAGS: %s" % " ".join(flags))
            return
        if arg is None:
            fail(204)
        values = self.phocus.settings.setdefault(command, {})
        values.update(split_args(arg))

    def summary(self, arg):
        s = self.phocus.settings
        if not s:
            fail(213)
        def v(command, index, default="0"):
            return s.get(command, {}).get(index, default)
        self.reply("NAME: %s" % v("CFGMISC", 1, ""))
        self.reply("MAX SECS/HIST: %s" % v("CFGEPOCH", 0))
        for n in range(3):
            self.reply("EPOCH %d: %02d:%02d" % (n + 1, int(v("CFGSCHED", n * 2)), int(v("CFGSCHED", n * 2 + 1))))
        for n, th in enumerate(["TH2", "TH3", "TH4"]):
            self.reply("%s: %s" % (th, v("CFGEPOCH", 3 + n)))
        self.reply("DRIVE-BY START: %02d:%02d" % (int(v("CFGDRIVEBY", 1)), int(v("CFGDRIVEBY", 2))))
        self.reply("DRIVE-BY END: %02d:%02d" % (int(v("CFGDRIVEBY", 3)), int(v("CFGDRIVEBY", 4))))
        self.reply("DRIVE-BY DAYS: %s days" % v("CFGWEEK", 0))
        self.reply("FM FREQUENCY: %s x 100kHz" % v("CFGCOR", 2))

    def clear_settings(self, arg):
        self.phocus.products = {"": {}}
        self.phocus.product = ""
        base_cfgclear(self, arg)

    def cfgwrite(self, arg):
        if arg:
            return base_cfgwrite(self, arg)
        logger = self.phocus_logger()
        if logger is None or not self.phocus.awake:
            fail(155)
        logger["settings"] = dict((k, dict(v)) for k, v in self.phocus.settings.items())

    def product(self, arg):
        if arg is None:
            fail(204)
        self.phocus.product = arg
        self.phocus.settings

    def value(attribute, key):
        def handler(self, arg):
            if self.query:
                self.reply("%s: %s" % (key, getattr(self.phocus, attribute)))
            elif arg is None:
                fail(204)
            else:
                setattr(self.phocus, attribute, int(arg, 16) if attribute == "target" else int(arg))
                if attribute == "target":
                    self.phocus.awake = False
        return handler

    def wake(self, arg):
        logger = self.phocus_logger()
        if logger is None or not logger["in_range"]:
            self.phocus.awake = False
            fail(155)
        self.phocus.awake = True

    def stay_awake(self, arg):
        if not self.phocus_logger_answers():
            fail(155)

    def info(self, arg):
        if self.relayed:
            self.reply("VERSION: %s" % self.phocus_logger()["version"])
            self.reply("SERIAL: %X" % self.phocus.target)
        else:
            self.reply("VERSION: %s" % self.phocus.version)

    def find(self, arg):
        found = [s for s, l in sorted(self.phocus.loggers.items()) if l["in_range"]]
        self.reply("LOGGERS: %s" % ",".join("%X" % s for s in found))

    def rtc(self, arg):
        if self.relayed:
            logger = self.phocus_logger()
            logger["clock"] = arg
            return
        if self.query:
            offset = self.phocus.clock_offset or datetime.timedelta(0)
            self.reply("RTC: %s" % (datetime.datetime.now() + offset).strftime(TIME_FORMAT))
            self.reply("RTC STATUS: %s" % ("SET" if self.phocus.clock_offset is not None else "NOT SET"))
            return
        if arg is None:
            fail(204)
        try:
            self.phocus.clock_offset = datetime.datetime.strptime(arg, TIME_FORMAT) - datetime.datetime.now()
        except ValueError:
            fail(205)

    def recdl(self, arg):
        logger = self.phocus_logger()
        if logger is None or not self.phocus.awake:
            fail(155)
        for record in logger["records"]:
            record = dict(record)
            record.setdefault("REC LOGGER ID", "%X" % self.phocus.target)
            self.records.append(record)
        self.reply("% " + "%d records" % len(logger["records"]))

    def cordl(self, arg):
        logger = self.phocus_logger()
        for recording in logger["recordings"]:
            self.phocus.files.append([self.phocus.target, recording["time"], int(recording.get("sample_rate", 8000)),
                                      list(recording.get("noise", [])), list(recording.get("radio", []))])

    def fsclear(self, arg):
        del self.phocus.files[:]

    def fsdir(self, arg):
        for index, f in enumerate(self.phocus.files):
            self.reply("FILE %d: %d,%d,%s" % (index, index, f[0], f[1]))

    def stored(self, arg):
        try:
            return self.phocus.files[int(arg)]
        except (TypeError, ValueError, IndexError):
            fail(205)

    def cordump(self, arg):
        f = stored(self, arg)
        data = b"".join(int(s).to_bytes(2, "little", signed=True) for s in f[3] + f[4]).hex().upper()
        # Lines of 64 samples, or longer ones for a longer recording: the client takes at most
        # 120 lines in one reply.
        size = max(256, -(-len(data) // 480) * 4)
        for line, start in enumerate(range(0, len(data), size)):
            self.reply("DATA %d: %s" % (line, data[start:start + size]))

    def cormeta(self, arg):
        f = stored(self, arg)
        self.reply("SAMPLE RATE: %d" % f[2])
        self.reply("NOISE SAMPLES: %d" % len(f[3]))
        self.reply("RADIO SAMPLES: %d" % len(f[4]))

    def script(self, arg):
        values = split_args(arg)
        if 0 not in values or 1 not in values:
            fail(204)
        self.reply("~")
        data = self.read_bytes(int(values[1]), 2.0)
        if data is None:
            self.pending = b""
            fail(103)
        self.phocus.scripts[int(values[0])] = data.decode("latin-1")

    def reset(command):
        def handler(self, arg):
            self.phocus.settings.pop(command, None)
        return handler

    def config_reset(self, arg):
        self.phocus.products[self.phocus.product] = {}

    def nothing(self, arg):
        pass

    device_class.__init__ = init
    device_class.handle = handle
    device_class.phocus_logger = logger
    device_class.phocus_logger_answers = phocus_logger_answers
    for command in FIELDS:
        commands[command] = (lambda c: lambda self, arg: setting(self, c, arg))(command)
    commands.update({
        "CFG": summary, "CFGCLEAR": clear_settings, "CFGWRITE": cfgwrite, "CFGPRODUCT": product,
        "CFGRESET": config_reset, "CFGMDMRESET": reset("CFGMDM"), "CFGHTTPRESET": reset("CFGHTTP"),
        "MODE": value("mode", "MODE"), "CHG": nothing, "AUTOWAKE": nothing, "TARGET": value("target", "TARGET"),
        "WAKE": wake, "STAYAWAKE": stay_awake, "LI": info, "FIND": find, "RTC": rtc, "RECDL": recdl,
        "CORDL": cordl, "FSCLEAR": fsclear, "FSDIR": fsdir, "CORDUMP": cordump, "CORMETA": cormeta,
        "SCRIPTLOAD": script, "RESET": nothing,
    })


# Commands the targeted logger answers itself when sent without "/".
RELAYED = {"LI", "CORDL", "RTC", "RESET"}
