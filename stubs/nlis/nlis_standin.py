#!/usr/bin/env python3
"""Stand-in for the NLIS (Australian livestock registry) SOAP upload service, which can't be reached here.

Python 3, standard library only. Start:  python3 stubs/nlis/nlis_standin.py [--port 8081] [--user test] [--password test]
URL for the client (setting NLIS_Local_Address):  http://127.0.0.1:8081/soap/upload.aspx

It takes what ExternalDB/NLIS.cs soap_transaction sends: a POST (WebClient.UploadFile) of a multipart form whose
`file` part is the SOAP envelope (raw text/xml is taken too), and answers with a SOAP envelope whose elements carry
the literal prefix `nlis:` (the client finds them with GetElementsByTagName("nlis:...")).
- Login: Header/originator-grp user and password must be the account given by --user/--password (default
  test/test); otherwise the reply is <nlis:error> "Invalid user name or password" (HTTP 200, as the client reads it).
- Tag rule: a tag whose number ends in 13 (an RFID's national ID, e.g. 982 000000000013, or an NLIS ID) fails with
  the reason "Device ... is not registered"; every other tag succeeds. A transfer to or from a PIC that is not
  8 letters/digits (or DECEASED as buyer) fails for its tags; a third-party transfer without the accepted
  disclaimer fails too.
- Operations (first element of the Body):
  P2PTransfer / TPartyP2PTransfer (Transfer, Kill as DECEASED) -> one nlis:p2ptransfer-results-grp /
    nlis:tpartyp2ptransfer-results-grp per rfid, in request order: nlis:status Success|Failure, one nlis:text.
  Kill (NLISKill) -> one nlis:kill-results-grp per rfid, same shape.
  ReplacedTag -> one nlis:replacedtag-results-grp per replacedtag-grp (status before message-grp).
  Query "report" (Tag Bucket) -> nlis:report-results-grp, one <device> per device recorded on the PIC
    (rfid first, then nlisid, transferDate, issueDate, lt, TagEUStatus, VisualID, Status, Active).
  Query "Beast Report" -> nlis:query-results-grp with one nlis:beast-result (pic, nlisid, eu_status) per rfid;
    values are empty for a device never recorded or failing the tag rule.
  A bad request (unknown operation, bad PIC in Kill or Tag Bucket, unreadable XML) gets <nlis:error>.
The registry is kept in memory from what was sent: transfers place devices on the buyer's PIC (the first one
issues an NLIS ID on the seller's PIC), kills and DECEASED transfers make them inactive, a replacement moves the
record to the new tag. Only the reports read this state; success or failure depends only on the rules above.
"""
import argparse
import datetime
import re
import sys
import threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

PATH = '/soap/upload.aspx'
SOAP_NS = 'http://schemas.xmlsoap.org/soap/envelope/'
NLIS_NS = 'http://www.nlis.com.au/soap/ver2.0/nlis-soap.xsd'
PIC_RE = re.compile(r'^[0-9A-Z]{8}$')

devices = {}      # rfid text -> dict(pic, nlisid, issue, transfer, lt, status, active)
serials = {}      # issuing PIC -> last NLIS ID serial
lock = threading.Lock()


def local(el):
    return el.tag.rsplit('}', 1)[-1]


def child(el, name):
    for c in el:
        if local(c) == name:
            return c
    return None


def text(el, name):
    c = child(el, name)
    return (c.text or '').strip() if c is not None else ''


def all_named(el, name):
    return [c for c in el.iter() if local(c) == name]


def failing(number):
    """The tag rule: a tag (RFID or NLIS ID) whose number ends in 13 is not registered."""
    return re.sub(r'[^0-9A-Za-z]', '', number).endswith('13')


def iso(date):
    return date[:4] + '-' + date[4:6] + '-' + date[6:8] if re.match(r'^\d{8}$', date) else date


def device(rfid, pic, date):
    d = devices.get(rfid)
    if d is None:
        issuer = pic if pic and PIC_RE.match(pic) else '00000000'
        serials[issuer] = serials.get(issuer, 0) + 1
        d = devices[rfid] = dict(pic=pic, nlisid='%sXBA%05d' % (issuer, serials[issuer]), issue=iso(date),
                                 transfer='', lt='Y', status='Active', active='Y')
    return d


def results(tag, status, message, rfid=None):
    r = '<nlis:rfid>%s</nlis:rfid>' % escape(rfid) if rfid else ''
    return ('<nlis:%s>%s<nlis:status>%s</nlis:status><nlis:message-grp><nlis:text>%s</nlis:text>'
            '</nlis:message-grp></nlis:%s>' % (tag, r, status, escape(message), tag))


def error(code, description):
    return ('<nlis:error><nlis:code>%s</nlis:code><nlis:description>%s</nlis:description></nlis:error>'
            % (code, escape(description)))


def transfer(ops):
    out = []
    for op in ops:
        third = local(op) == 'TPartyP2PTransfer'
        date, buyer = text(op, 'transfer-date'), text(op, 'buyer-pic').upper()
        for grp in [c for c in op if local(c) == 'nvd-grp']:
            seller = text(grp, 'pic').upper()
            reason = None
            if not PIC_RE.match(seller):
                reason = 'Invalid seller PIC %s' % seller
            elif not (PIC_RE.match(buyer) or buyer == 'DECEASED'):
                reason = 'Invalid buyer PIC %s' % buyer
            elif third and (text(grp, 'disclaimer-accepted') != '1' or text(grp, 'authorisation-level') not in ('1', '2', '3')
                            or not text(grp, 'authoriser-firstname') or not text(grp, 'authoriser-lastname')):
                reason = 'Third party transfer without authoriser or accepted disclaimer'
            for r in all_named(grp, 'rfid'):
                rfid = (r.text or '').strip()
                if reason or failing(rfid):
                    out.append(results('tpartyp2ptransfer-results-grp' if third else 'p2ptransfer-results-grp',
                                       'Failure', reason or 'Device %s is not registered' % rfid, rfid))
                    continue
                d = device(rfid, seller, date)
                if d['pic'] != seller:
                    d['lt'] = 'N'   # moved from a PIC the registry did not hold it on
                d.update(pic=buyer, transfer=iso(date))
                if buyer == 'DECEASED':
                    d.update(status='Deceased', active='N')
                out.append(results('tpartyp2ptransfer-results-grp' if third else 'p2ptransfer-results-grp',
                                   'Success', 'Transferred from %s to %s' % (seller, buyer), rfid))
    return ''.join(out)


def kill(op):
    pic, date = text(op, 'pic').upper(), text(op, 'kill-date')
    if not PIC_RE.match(pic):
        return error(2, 'Invalid processor PIC %s' % pic)
    out = []
    for r in all_named(op, 'rfid'):
        rfid = (r.text or '').strip()
        if failing(rfid):
            out.append(results('kill-results-grp', 'Failure', 'Device %s is not registered' % rfid, rfid))
            continue
        device(rfid, pic, date).update(pic=pic, transfer=iso(date), status='Killed', active='N')
        out.append(results('kill-results-grp', 'Success', 'Killed at %s' % pic, rfid))
    return ''.join(out)


def replace(op):
    out = []
    date = text(op, 'replace-date')
    for grp in [c for c in op if local(c) == 'replacedtag-grp']:
        old_id, old_rfid, new = text(grp, 'nlisid'), text(grp, 'old-rfid'), text(grp, 'new-rfid')
        if failing(new) or failing(old_id or old_rfid):
            bad = new if failing(new) else old_id or old_rfid
            out.append(results('replacedtag-results-grp', 'Failure', 'Device %s is not registered' % bad))
            continue
        old = next((d for d in devices.values() if d['nlisid'] == old_id), None) if old_id else devices.get(old_rfid)
        pic = old['pic'] if old else ''
        if old:
            old.update(status='Replaced', active='N')
        d = device(new, pic, date)
        if old_id and not old:
            d['nlisid'] = old_id
        out.append(results('replacedtag-results-grp', 'Success', 'Replaced %s by %s' % (old_id or old_rfid, new)))
    return ''.join(out)


def query(op):
    kind = text(op, 'query-type')
    if kind == 'report':
        pic = ''.join((p.text or '').strip() for p in all_named(op, 'param')[:1]).upper()
        if not PIC_RE.match(pic):
            return error(3, 'Unknown PIC %s' % pic)
        rows = [(r, d) for r, d in devices.items() if d['pic'] == pic]
        out = []
        for i, (rfid, d) in enumerate(rows):
            fields = [('rfid', rfid), ('nlisid', d['nlisid']), ('transferDate', d['transfer']),
                      ('issueDate', d['issue']), ('lt', d['lt']), ('TagEUStatus', eu(d)),
                      ('VisualID', d['nlisid'][-5:]), ('Status', d['status']), ('Active', d['active'])]
            if i == len(rows) - 1:
                fields.append(('MessageText', '%d devices on %s' % (len(rows), pic)))
            out.append('<device>%s</device>' % ''.join('<%s>%s</%s>' % (k, escape(v), k) for k, v in fields))
        return '<nlis:report-results-grp>%s</nlis:report-results-grp>' % ''.join(out)
    if kind == 'Beast Report':
        out = []
        for r in all_named(op, 'rfid'):
            rfid = (r.text or '').strip()
            d = None if failing(rfid) else devices.get(rfid)
            vals = (d['pic'], d['nlisid'], eu(d)) if d else ('', '', '')
            out.append('<nlis:beast-result><nlis:pic>%s</nlis:pic><nlis:nlisid>%s</nlis:nlisid>'
                       '<nlis:eu_status>%s</nlis:eu_status></nlis:beast-result>' % tuple(escape(v) for v in vals))
        return '<nlis:query-results-grp>%s</nlis:query-results-grp>' % ''.join(out)
    return error(4, 'Unknown query type %s' % kind)


def eu(d):
    """EU eligible while the device is on an EU accredited PIC (EU...) and still traceable."""
    return 'EU' if d['pic'].startswith('EU') and d['lt'] == 'Y' else 'NEU'


def answer(envelope, user, password):
    root = ET.fromstring(envelope)
    header, body = child(root, 'Header'), child(root, 'Body')
    grp = child(header, 'originator-grp') if header is not None else None
    if grp is None or text(grp, 'user') != user or text(grp, 'password') != password:
        return 'login refused', error(1, 'Invalid user name or password')
    ops = list(body) if body is not None else []
    name = local(ops[0]) if ops else ''
    if name in ('P2PTransfer', 'TPartyP2PTransfer'):
        return name, transfer([o for o in ops if local(o) == name])
    if name == 'Kill':
        return name, kill(ops[0])
    if name == 'ReplacedTag':
        return name, replace(ops[0])
    if name == 'Query':
        return name + ' ' + text(ops[0], 'query-type'), query(ops[0])
    return name, error(5, 'Unknown operation %s' % name)


def envelope_of(handler, data):
    """The SOAP envelope: the `file` part of a multipart form, else the body itself."""
    m = re.search(r'boundary="?([^";]+)"?', handler.headers.get('Content-Type', ''))
    if m:
        for part in data.split(b'--' + m.group(1).encode()):
            head, _, content = part.partition(b'\r\n\r\n')
            if re.search(rb'name="?file"?', head):
                return content[:-2] if content.endswith(b'\r\n') else content
    return data


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_POST(self):
        data = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if self.path.split('?')[0] != PATH:
            return self.reply(404, b'Not found', 'text/plain')
        try:
            with lock:
                what, content = answer(envelope_of(self, data).lstrip(b'\xef\xbb\xbf'),
                                       self.server.user, self.server.password)
        except ET.ParseError as e:
            what, content = 'unreadable', error(6, 'Request is not well-formed XML: %s' % e)
        reply = ('<?xml version="1.0" encoding="utf-8"?><SOAP-ENV:Envelope xmlns:SOAP-ENV="%s" xmlns:nlis="%s">'
                 '<SOAP-ENV:Body>%s</SOAP-ENV:Body></SOAP-ENV:Envelope>' % (SOAP_NS, NLIS_NS, content))
        sys.stderr.write('%s NLIS %s: %d success, %d failure%s\n' % (
            datetime.datetime.now().strftime('%H:%M:%S'), what, content.count('>Success<'),
            content.count('>Failure<'), ' (error)' if '<nlis:error>' in content else ''))
        self.reply(200, reply.encode('utf-8'), 'text/xml; charset=utf-8')

    def reply(self, status, payload, ctype):
        self.send_response(status)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)

    def log_message(self, *args):
        pass


def main():
    ap = argparse.ArgumentParser(description='NLIS registry stand-in on 127.0.0.1')
    ap.add_argument('--port', type=int, default=8081)
    ap.add_argument('--user', default='test')
    ap.add_argument('--password', default='test')
    a = ap.parse_args()
    server = ThreadingHTTPServer(('127.0.0.1', a.port), Handler)
    server.user, server.password = a.user, a.password
    sys.stderr.write('NLIS stand-in on http://127.0.0.1:%d%s (user %s)\n' % (a.port, PATH, a.user))
    server.serve_forever()


if __name__ == '__main__':
    main()
