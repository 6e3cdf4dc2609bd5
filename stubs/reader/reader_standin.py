#!/usr/bin/env python3
"""Stand-in for the RS430/RS420 family of tag readers (devices that can't be had here).

A small console program (Python 3, standard library only) that speaks the RS430 text protocol
GarlaFen's ValbelioRS420Plus / ValbelioRS4x0 / DorlaviaProtocol / DorlaviaProtocolBasic send.
It keeps sessions (id, name, date, field names, tags), the clock (an offset from the host clock),
variables, profiles, data entry lists and session names in memory and answers every command from
that state. Transports: a serial pty (COMn symlink, Mono registry folder and MONO_CONFIG copy)
and the WiFi path (answers WifiDeviceDiscovery's broadcast / connects to 127.0.0.1:321, answers
`rid`). Live reads: each line written to the control fifo (or typed on stdin) is a tag the
reader reads, e.g. `982 000123456789`; it is stored in the open session and sent to the PC.
See README.md beside this file.
"""
import argparse
import csv
import datetime
import os
import re
import select
import signal
import socket
import sys
import threading
import time
import tty

LOG_LOCK = threading.Lock()
QUIET = False


def log(*parts):
    if QUIET:
        return
    with LOG_LOCK:
        print(*parts, flush=True)


def checksum(body):
    """{0:X4} of the sum of the char codes (DorlaviaProtocol.CheckSum)."""
    return format(sum(ord(c) for c in body), '04X')


def csv_fields(text):
    return next(csv.reader([text]))


def quoted_args(text):
    """Splits `"a b" "c" 3` into ['a b', 'c', '3']."""
    return [m.group(1) if m.group(1) is not None else m.group(2)
            for m in re.finditer(r'"([^"]*)"|(\S+)', text)]


def leading_int(value):
    m = re.match(r'\s*(-?\d+)', value)
    return int(m.group(1)) if m else None


class Variable:
    def __init__(self, vid, vtype, vmin, vmax, group, name, default, options=None):
        self.id, self.type, self.min, self.max = vid, vtype, vmin, vmax
        self.group, self.name, self.default, self.options = group, name, default, options
        self.value = default

    def shown(self):
        """Enumerations read back as `<n> (<text>)`, as the presets write them; others raw."""
        if self.type == 'Enumerate':
            return '%d (%s)' % (int(self.value), self.options[int(self.value)])
        return str(self.value)

    def accept(self, text):
        """Stores text if it is valid for this variable; returns False otherwise."""
        if self.type == 'String':
            text = text.strip()
            if len(text) >= 2 and text[0] == '"' and text[-1] == '"':
                text = text[1:-1]
            if len(text) > self.max:
                return False
            self.value = text
            return True
        n = leading_int(text)
        if n is None:
            return False
        if self.type == 'Enumerate':
            if n not in self.options:
                return False
        elif not self.min <= n <= self.max:
            return False
        self.value = n
        return True

    def listing(self):
        line = '%d,%s,%d,%d,"%s","%s","%s"' % (self.id, self.type, self.min, self.max,
                                               self.group, self.name, self.shown())
        if self.type == 'Enumerate':
            line += ',"%s"' % '|'.join('%d=%s' % kv for kv in sorted(self.options.items()))
        return line


def default_variables():
    rs, bt, rec = 'Reader settings', 'Bluetooth', 'Recording'
    return [
        Variable(1, 'Enumerate', 0, 2, rs, 'ID display format', 0,
                 {0: '15 digits', 1: '16 digits', 2: 'Hexadecimal'}),
        Variable(300, 'Enumerate', 1, 4, rs, 'Language', 1,
                 {1: 'English(en)', 2: 'French(fr)', 3: 'Spanish(es)', 4: 'Portuguese(por)'}),
        Variable(301, 'ByteUnsignedRange', 1, 60, rs, 'Auto power off (min)', 10),
        Variable(329, 'ByteUnsignedRange', 0, 5, rs, 'Buzzer volume', 3),
        Variable(332, 'IntSignedRange', -720, 840, rs, 'Time zone offset (min)', 0),
        Variable(336, 'String', 0, 16, rs, 'Reader name', 'RS430'),
        Variable(303, 'Boolean', 0, 1, bt, 'Bluetooth on', 1),
        Variable(309, 'Enumerate', 0, 1, bt, 'Bluetooth role', 1, {0: 'Master', 1: 'Slave'}),
        Variable(330, 'String', 0, 4, bt, 'Bluetooth PIN', '1234'),
        Variable(331, 'Boolean', 0, 1, bt, 'Bluetooth auto connect', 0),
        Variable(306, 'Enumerate', 0, 1, rec, 'Memory mode', 0, {0: 'Keep', 1: 'Overwrite'}),
        Variable(312, 'Enumerate', 1, 4, rec, 'Compare alert', 4,
                 {1: 'Both', 2: 'Found', 3: 'Not found', 4: 'Off'}),
        Variable(313, 'Boolean', 0, 1, rec, 'Timestamp', 1),
        Variable(344, 'Boolean', 0, 1, rec, 'Data entry', 0),
    ]


class Session:
    def __init__(self, sid, name, created, fields):
        self.id, self.name, self.created, self.fields = sid, name, created, fields
        self.tags = []  # each the payload write_tag carries: <id>,<HEX>,<yyMMddHHmmss>,...,<CK>


class Reader:
    """All reader state; every command is answered from it under one lock."""

    MEMORY_TAGS = 10000

    def __init__(self, args):
        self.lock = threading.Lock()
        self.unit_id = args.unit_id
        self.model = args.model
        self.serial_no = args.serial_no
        self.fw, self.rf, self.bt_fw, self.bt_hw = args.fw, args.rf, '7.1.12-b3', 'BT-4.2'
        self.device_name = args.name
        self.dir = args.dir
        self.clock_offset = datetime.timedelta(0)
        self.vars = default_variables()
        self.extra_vars = {}  # any other `vw <n> <v>` (preset variables) is kept here
        self.sessions = {}
        self.next_session = 1
        self.current = None
        self.compare = None
        self.profiles = []  # [name, {var id: value}]
        self.loaded_profile = None
        self.de_lists = []  # [name, short name, active, items]
        self.session_names = []
        if args.demo:
            self.seed()

    # ---- helpers ----
    def now(self):
        return datetime.datetime.now() + self.clock_offset

    def var(self, vid):
        return next((v for v in self.vars if v.id == vid), None)

    def new_session(self, name, fields):
        s = Session(str(self.next_session), name, self.now(), fields)
        self.next_session += 1
        self.sessions[s.id] = s
        self.current = s.id
        return s

    def tag_payload(self, session, cc, animal, when):
        hexid = format((1 << 63) | (cc << 38) | animal, 'X')
        body = '%s,%s,%s' % (session.id, hexid, when.strftime('%y%m%d%H%M%S'))
        body += ',' * len(session.fields) if session.fields else ', , , ,'
        body += ','
        return body + checksum(body)

    def seed(self):
        base = self.now().replace(second=0, microsecond=0)
        for name, fields, n in (('Farm A', ['WGT', 'LOT'], 3), ('Market', [], 2)):
            s = self.new_session(name, fields)
            for i in range(n):
                s.tags.append(self.tag_payload(s, 982, 123456780 + i + len(self.sessions) * 10,
                                                   base - datetime.timedelta(minutes=10 - i)))
        self.session_names = ['Farm A', 'Market']
        self.de_lists = [['Treatments', 'TRT', True, ['Vaccine', 'Wormer']]]

    def live_read(self, line):
        """A tag read by the reader: stored in the open session (opened if none), returns the
        line to send, or None if the text is not a tag."""
        m = re.fullmatch(r'\s*(\d{3})\s?(\d{12})\s*', line)
        if not m:
            return None
        with self.lock:
            s = self.sessions.get(self.current)
            if s is None:
                name = self.session_names[0] if self.session_names else 'Session %d' % self.next_session
                s = self.new_session(name, [])
            if self.used() < self.MEMORY_TAGS:
                s.tags.append(self.tag_payload(s, int(m.group(1)), int(m.group(2)), self.now()))
            return '%s %s' % (m.group(1), m.group(2))

    def used(self):
        return sum(len(s.tags) for s in self.sessions.values())

    # ---- commands ----
    def handle(self, cmd):
        """Returns the reply text (lines joined by \\r\\n, no final line end) or None."""
        cmd = cmd.strip()
        if not cmd:
            return None
        word, _, rest = cmd.partition(' ')
        rest = rest.strip()
        with self.lock:
            fn = getattr(self, 'cmd_' + word.lstrip('>'), None)
            if fn is None:
                return 'ERROR'
            try:
                return fn(rest)
            except (ValueError, IndexError, KeyError, StopIteration):
                return 'ERROR'

    def cmd_id(self, rest):
        return self.unit_id

    def cmd_rid(self, rest):
        return self.device_name

    def cmd_ri(self, rest):
        return '\r\n'.join([
            'Model: %s' % self.model,
            'Serial: %s' % self.serial_no,
            'FW version: %s' % self.fw,
            'RF version: %s' % self.rf,
            'BT FW: %s' % self.bt_fw,
            'BT HW: %s' % self.bt_hw,
            'Sessions: %d' % len(self.sessions),
            'Used memory: %d/%d' % (self.used(), self.MEMORY_TAGS)])

    def cmd_get_current(self, rest):
        return 'OK(%s)' % self.current if self.current in self.sessions else 'ERROR'

    def cmd_read_headers_date(self, rest):
        lines = []
        for s in sorted(self.sessions.values(), key=lambda x: int(x.id)):
            line = '%s,0,%d,"%s",0,%s' % (s.id, len(s.tags), s.name, s.created.strftime('%y%m%d%H%M'))
            lines.append(line + ''.join(',"%s"' % f for f in s.fields))
        return '\r\n'.join(lines + ['OK'])

    def cmd_read_session(self, rest):
        s = self.sessions[rest]
        return '\r\n'.join(s.tags + ['OK'])

    def cmd_clear_session(self, rest):
        if rest == 'all':
            self.sessions.clear()
        else:
            del self.sessions[rest]
        if self.current not in self.sessions:
            self.current = None
        if self.compare not in self.sessions:
            self.compare = None
        return 'OK'

    def cmd_write_header(self, rest):
        parts = csv_fields(rest)
        name, fields = parts[1], parts[2:]
        if len(fields) > 4:
            return 'ERROR'
        return 'OK(%s)' % self.new_session(name, fields).id

    def cmd_write_tag(self, rest):
        body, _, ck = rest.rpartition(',')
        body += ','
        if ck.strip().upper() != checksum(body):
            return 'ERROR(checksum)'
        parts = csv_fields(body)
        s = self.sessions[parts[0]]
        int(parts[1], 16)
        datetime.datetime.strptime(parts[2], '%y%m%d%H%M%S')
        if self.used() >= self.MEMORY_TAGS:
            return 'ERROR(memory full)'
        s.tags.append(rest)
        return 'OK'

    def cmd_open_compare(self, rest):
        if rest not in self.sessions:
            return 'ERROR'
        self.compare = rest
        return 'OK'

    def cmd_get_date(self, rest):
        return self.now().strftime('%y%m%d')

    def cmd_get_time(self, rest):
        return self.now().strftime('%H%M%S')

    def cmd_set_date(self, rest):
        d = datetime.datetime.strptime(rest, '%y%m%d').date()
        target = datetime.datetime.combine(d, self.now().time())
        self.clock_offset = target - datetime.datetime.now()
        return 'OK'

    def cmd_set_time(self, rest):
        t = datetime.datetime.strptime(rest, '%H%M%S').time()
        target = datetime.datetime.combine(self.now().date(), t)
        self.clock_offset = target - datetime.datetime.now()
        return 'OK'

    def cmd_load_defaults(self, rest):
        for v in self.vars:
            v.value = v.default
        self.extra_vars.clear()
        return 'OK'

    def cmd_vr(self, rest):
        vid = int(rest)
        v = self.var(vid)
        if v is not None:
            return 'OK(%s)' % v.shown()
        return 'OK(%s)' % self.extra_vars[vid]

    def cmd_vw(self, rest):
        vid_text, _, value = rest.partition(' ')
        vid = int(vid_text)
        v = self.var(vid)
        if v is None:
            self.extra_vars[vid] = value
            return 'OK'
        return 'OK' if v.accept(value) else 'ERROR'

    def cmd_vl(self, rest):
        return '\r\n'.join([v.listing() for v in self.vars] + ['OK'])

    def cmd_read_profiles(self, rest):
        return '\r\n'.join(['%d,"%s"' % (i, p[0]) for i, p in enumerate(self.profiles)] + ['OK'])

    def snapshot(self):
        return {v.id: v.value for v in self.vars}

    def cmd_save_profile(self, rest):
        name = rest.strip('"')
        if name:
            self.profiles.append([name, self.snapshot()])
            self.loaded_profile = len(self.profiles) - 1
        elif self.loaded_profile is not None:
            self.profiles[self.loaded_profile][1] = self.snapshot()
        else:
            return 'ERROR'
        return 'OK'

    def cmd_open_profile(self, rest):
        idx = int(rest)
        saved = self.profiles[idx][1]
        for v in self.vars:
            v.value = saved.get(v.id, v.value)
        self.loaded_profile = idx
        return 'OK'

    def cmd_clear_profile(self, rest):
        key = rest.strip('"')
        idx = next(i for i, p in enumerate(self.profiles) if p[0] == key or str(i) == key)
        del self.profiles[idx]
        self.loaded_profile = None
        return 'OK'

    def cmd_read_de_headers(self, rest):
        return '\r\n'.join(['%d,"%s","%s",%d' % (i, l[0], l[1], 1 if l[2] else 0)
                            for i, l in enumerate(self.de_lists)] + ['OK'])

    def cmd_create_de_list(self, rest):
        name, short = quoted_args(rest)
        self.de_lists.append([name, short, False, []])
        return 'OK'

    def cmd_add_de(self, rest):
        idx_text, _, item = rest.partition(' ')
        self.de_lists[int(idx_text)][3].append(quoted_args(item)[0])
        return 'OK'

    def cmd_read_de_list(self, rest):
        items = self.de_lists[int(rest)][3]
        return '\r\n'.join(([','.join('"%s"' % i for i in items)] if items else []) + ['OK'])

    def cmd_clear_de_lists(self, rest):
        self.de_lists.clear()
        return 'OK'

    def cmd_set_de_list(self, rest):
        active = [int(x) for x in rest.split()]
        for i in active:
            self.de_lists[i]
        for i, l in enumerate(self.de_lists):
            l[2] = i in active
        return 'OK'

    def cmd_get_session_names(self, rest):
        names = ','.join('"%s"' % n for n in self.session_names)
        return '\r\n'.join(([names] if names else []) + ['OK'])

    def cmd_add_session_name(self, rest):
        self.session_names.append(quoted_args(rest)[0])
        return 'OK'

    def cmd_clear_session_names(self, rest):
        self.session_names.clear()
        return 'OK'

    def cmd_fsh_format(self, rest):
        self.sessions.clear()
        self.current = self.compare = None
        return 'Formatting file system...\r\nOK'

    def cmd_boot(self, rest):
        log('  (boot requested: a real reader restarts into its bootloader; recorded only)')
        with open(os.path.join(self.dir, 'boot-command'), 'w') as f:
            f.write('boot %s\n' % rest)
        return None


class Link:
    """One transport; replies and live tags are written whole under its own lock."""

    def __init__(self, reader, name, encoding):
        self.reader, self.name, self.encoding = reader, name, encoding
        self.write_lock = threading.Lock()
        self.buf = ''

    def attached(self):
        raise NotImplementedError

    def write(self, data):
        raise NotImplementedError

    def received(self, data):
        self.buf += data.decode(self.encoding, errors='replace')
        while '\r' in self.buf:
            cmd, self.buf = self.buf.split('\r', 1)
            cmd = cmd.strip('\n ')
            if not cmd:
                continue
            with self.write_lock:
                reply = self.reader.handle(cmd)
                log('%s <- %r' % (self.name, cmd))
                if reply is not None:
                    self.write((reply + '\r\n').encode(self.encoding))
                    log('%s -> %r' % (self.name, reply if len(reply) < 200 else reply[:200] + '...'))

    def send_live(self, line):
        with self.write_lock:
            if self.attached():
                self.write((line + '\r').encode(self.encoding))
                log('%s -> live %s' % (self.name, line))


class SerialLink(Link):
    """A pty pair; the program opens the slave through the COMn symlink."""

    def __init__(self, reader):
        self.master, slave = os.openpty()
        tty.setraw(slave)
        self.slave_path = os.ttyname(slave)
        os.close(slave)
        super().__init__(reader, 'serial', 'latin-1')
        self.is_attached = False

    def attached(self):
        return self.is_attached

    def write(self, data):
        os.write(self.master, data)

    def run(self):
        poller = select.poll()
        poller.register(self.master, select.POLLIN)
        while True:
            events = poller.poll(200)
            hup = any(ev & select.POLLHUP for _, ev in events)
            if hup:
                if self.is_attached:
                    log('serial: port closed by the program')
                self.is_attached = False
                self.buf = ''
                time.sleep(0.05)
                continue
            if not self.is_attached:
                log('serial: port opened by the program')
            self.is_attached = True
            if any(ev & select.POLLIN for _, ev in events):
                try:
                    data = os.read(self.master, 4096)
                except OSError:
                    self.is_attached = False
                    continue
                self.received(data)


class WifiLink(Link):
    """Answers WifiDeviceDiscovery: on its UDP broadcast (or, in connect mode, every 2 s) it
    connects to the program's TCP listener and then speaks the same protocol."""

    def __init__(self, reader, host, port, mode):
        super().__init__(reader, 'wifi', 'utf-8')
        self.host, self.port, self.mode = host, port, mode
        self.sock = None
        self.wanted = threading.Event()

    def attached(self):
        return self.sock is not None

    def write(self, data):
        self.sock.sendall(data)

    def listen_udp(self):
        u = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        u.setsockopt(socket.SOL_SOCKET, socket.SO_BROADCAST, 1)
        try:
            u.bind(('255.255.255.255', 7755))
        except OSError as e:
            log('wifi: cannot bind 255.255.255.255:7755 (%s); no broadcast answered' % e)
            return
        log('wifi: listening for the discovery broadcast on 255.255.255.255:7755')
        while True:
            data, addr = u.recvfrom(1024)
            log('wifi: broadcast %r from %s' % (data, addr[0]))
            if self.sock is None:
                self.wanted.set()

    def run(self):
        if self.mode in ('udp', 'both'):
            threading.Thread(target=self.listen_udp, daemon=True).start()
        while True:
            if self.mode in ('connect', 'both'):
                self.wanted.wait(2)
            else:
                self.wanted.wait()
            self.wanted.clear()
            s = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
            try:
                s.connect((self.host, self.port))
            except OSError:
                s.close()
                continue
            log('wifi: connected to %s:%d' % (self.host, self.port))
            self.sock = s
            try:
                while True:
                    data = s.recv(4096)
                    if not data:
                        break
                    self.received(data)
            except OSError:
                pass
            with self.write_lock:
                self.sock = None
            self.buf = ''
            s.close()
            log('wifi: connection closed')


def write_mono_files(directory, com, bt_com, src_config):
    """Registry folder for MONO_REGISTRY_PATH and a MONO_CONFIG copy with the pty dllentry."""
    values = [('\\Device\\Serial0', 'COM%d' % com)]
    if bt_com:
        values.append(('\\Device\\BthModem0', 'COM%d' % bt_com))
    reg = os.path.join(directory, 'registry')
    key = os.path.join(reg, 'LocalMachine', 'hardware', 'devicemap', 'serialcomm')
    os.makedirs(key, exist_ok=True)
    with open(os.path.join(key, 'values.xml'), 'w') as f:
        f.write('<values>\n')
        for name, value in values:
            f.write('<value name="%s"\ntype="string">%s</value>\n' % (name, value))
        f.write('</values>\n')
    with open(src_config) as f:
        text = f.read()
    # set_signal (TIOCMGET/TIOCMSET, which a pty rejects) becomes getpid. The entry sits in its
    # own dllmap placed BEFORE the library's: Mono takes the library of the first matching
    # dllmap for every function, so inside the library's own dllmap it would send all of
    # MonoPosixHelper to libc.
    entry = '<dllentry dll="libc.so.6" name="set_signal" target="getpid"/>'
    if entry not in text:
        text, n = re.subn(r'(\s*)(<dllmap dll="MonoPosixHelper"[^>]*?)\s*/>',
                          r'\1\2>' + entry + r'</dllmap>\1\2 />', text)
        if n != 1:
            sys.exit('no MonoPosixHelper dllmap in ' + src_config)
    config = os.path.join(directory, 'mono-config')
    with open(config, 'w') as f:
        f.write(text)
    return reg, config


def link_port(directory, com, target):
    path = os.path.join(directory, 'COM%d' % com)
    if os.path.islink(path):
        os.unlink(path)
    os.symlink(target, path)
    return path


def main():
    global QUIET
    p = argparse.ArgumentParser(description='Stand-in for the RS430/RS420 family of tag readers.')
    p.add_argument('--dir', default='.', help='folder for COMn, registry/, mono-config, '
                   'reader-control and reader.env; run the program from here (default: .)')
    p.add_argument('--com', type=int, default=7, help='serial port number n of COMn (default 7)')
    p.add_argument('--bt-com', type=int, default=0,
                   help='also list the pty as a Bluetooth serial port COMn (\\Device\\BthModem0)')
    p.add_argument('--no-serial', action='store_true', help='no pty')
    p.add_argument('--wifi', choices=['off', 'udp', 'connect', 'both'], default='udp',
                   help='udp: connect when the discovery broadcast arrives; connect: try the '
                   'TCP listener every 2 s; both; off (default udp)')
    p.add_argument('--wifi-host', default='127.0.0.1')
    p.add_argument('--wifi-port', type=int, default=321)
    p.add_argument('--unit-id', default='UNITID(RS430)', help='answer to the id probe')
    p.add_argument('--model', default='RS430', help='Model line of >ri')
    p.add_argument('--serial-no', default='RS430-00042', help='Serial line of >ri')
    p.add_argument('--fw', default='2.1.4', help='FW version line of >ri')
    p.add_argument('--rf', default='1.0.3', help='RF version line of >ri')
    p.add_argument('--name', default='RS430 WiFi 00042', help='answer to rid')
    p.add_argument('--demo', action='store_true',
                   help='start with two sessions, session names and a data entry list')
    p.add_argument('--mono-config-src', default='/etc/mono/config')
    p.add_argument('--quiet', action='store_true', help='no traffic log')
    args = p.parse_args()
    QUIET = args.quiet

    directory = os.path.abspath(args.dir)
    os.makedirs(directory, exist_ok=True)
    env_path = os.path.join(directory, 'reader.env')  # written once ready, removed at exit
    if os.path.exists(env_path):
        os.unlink(env_path)
    reader = Reader(args)
    links = []
    env_lines = []
    symlinks = []

    if not args.no_serial:
        serial = SerialLink(reader)
        links.append(serial)
        symlinks.append(link_port(directory, args.com, serial.slave_path))
        if args.bt_com:
            symlinks.append(link_port(directory, args.bt_com, serial.slave_path))
        reg, config = write_mono_files(directory, args.com, args.bt_com, args.mono_config_src)
        env_lines += ['export MONO_REGISTRY_PATH=%s' % reg, 'export MONO_CONFIG=%s' % config]
        threading.Thread(target=serial.run, daemon=True).start()
        log('serial: %s -> %s' % (', '.join(symlinks), serial.slave_path))
    if args.wifi != 'off':
        wifi = WifiLink(reader, args.wifi_host, args.wifi_port, args.wifi)
        links.append(wifi)
        threading.Thread(target=wifi.run, daemon=True).start()

    control = os.path.join(directory, 'reader-control')
    if not os.path.exists(control):
        os.mkfifo(control)

    def live(line):
        tag = reader.live_read(line)
        if tag is None:
            log('control: not a tag (want "CCC NNNNNNNNNNNN"): %r' % line)
            return
        log('read tag %s' % tag)
        for link in links:
            link.send_live(tag)

    def watch_control():
        fd = os.open(control, os.O_RDWR)  # read-write: no EOF when a writer closes
        rest = b''
        while True:
            rest += os.read(fd, 4096)
            while b'\n' in rest:
                line, rest = rest.split(b'\n', 1)
                if line.strip():
                    live(line.decode('ascii', errors='replace'))

    threading.Thread(target=watch_control, daemon=True).start()

    with open(env_path, 'w') as f:
        f.write('\n'.join(env_lines + ['cd %s' % directory]) + '\n')
    print('Reader stand-in (%s) ready.' % reader.unit_id)
    if env_lines:
        print('Start the program from %s with:' % directory)
        for line in env_lines:
            print('  ' + line)
    print('Env file: %s   live tag: echo "982 000123456789" > %s' % (env_path, control), flush=True)

    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    try:
        # typed tags when run in the foreground of a terminal
        if sys.stdin.isatty() and os.tcgetpgrp(0) == os.getpgrp():
            for line in sys.stdin:
                if line.strip():
                    live(line)
        while True:
            time.sleep(3600)
    except KeyboardInterrupt:
        pass
    finally:
        for path in symlinks + [env_path]:
            if os.path.lexists(path):
                os.unlink(path)


if __name__ == '__main__':
    main()
