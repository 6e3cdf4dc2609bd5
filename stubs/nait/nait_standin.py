#!/usr/bin/env python3
"""Stand-in for the NAIT (New Zealand livestock registry) WCF web service External.svc, which can't be reached here.

Python 3, standard library only. Start:  python3 stubs/nait/nait_standin.py [--port 8082] [--user test] [--password test]
URL for the client (setting NAIT_Local_Address):  http://127.0.0.1:8082/External.svc

It takes what ExternalDB/NAIT_Transaction.cs soap_transaction sends through NAITSchema.ExternalClient
(BasicHttpBinding, SOAP 1.1, security None over http): a POST with SOAPAction "<operation>", the headers
UserName and Password (namespace .../Schema/2011/11/Common) and a DataContract body, and answers with the
response DataContract that NAITSchema declares, which the client reads with GetBody<T>().
- Login: UserName/Password must be the account given by --user/--password (default test/test); otherwise HTTP 500
  with the SOAP fault "Login failed" (the client shows "Error: Login failed").
- Operations (SOAPAction; the body root <Action>Request is used when the header is missing):
  KillUpload, MovementUpload, ReplaceTags, UpdateAnimals, RegisterAnimals. Each record of the request's list gets
  one result, numbered by SubmittedRecordSequenceNumber 1..N in request order: a Success* record, or an Error*
  record (ErrorCode, ErrorDesc and, except for UpdateAnimals, the record echoed back). Both lists are always sent.
- Tag rule: a record fails when a tag in it (NAITRFID, ReplacementTagID) has a national ID ending in 13, e.g.
  982 000000000013, with "Tag ... is not registered with NAIT" (code 1). It also fails when a NAIT number in it
  (SendingNAITNumber, ReceivingNAITNumber, NAITNumberSentFrom, MeatProcessorNAITNumber, NAITNumberCurrentLocation,
  NAITNumber) does not end in its check digit (weights 3,1,3,... from the right; 1236 passes, 1234 fails), with
  "NAIT number ... is not valid" (code 2). Every other record succeeds.
- Anything else (unknown operation, unreadable XML) is answered with a SOAP fault (HTTP 500).
"""
import argparse
import datetime
import re
import sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

PATH = '/External.svc'
SOAP_NS = 'http://schemas.xmlsoap.org/soap/envelope/'
NS = 'http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/'
COMMON = NS + 'Common'
NIL = '{http://www.w3.org/2001/XMLSchema-instance}nil'
TAG_FIELDS = ('NAITRFID', 'ReplacementTagID')
NUMBER_FIELDS = ('SendingNAITNumber', 'ReceivingNAITNumber', 'NAITNumberSentFrom', 'MeatProcessorNAITNumber',
                 'NAITNumberCurrentLocation', 'NAITNumber')

# Operation -> response contract, error list and item, success list and item, member echoing the record (or None).
OPS = {
    'KillUpload': ('KillUploadResponse', 'ErrorKillRecords', 'ErrorKillRecord', 'SuccessKillRecords',
                   'SuccessKillRecord', 'KillRecord'),
    'MovementUpload': ('MovementUploadResponse', 'ErrorMovementUpload', 'ErrorMovementUpload', 'SuccessMovementUpload',
                       'SuccessMovementUpload', 'Movement'),
    'ReplaceTags': ('ReplaceTagsResponse', 'ErrorTagRecords', 'ErrorReplaceTagRecord', 'SuccessTagRecords',
                    'SuccessTagRecord', 'ReplaceTag'),
    'UpdateAnimals': ('UpdateAnimalsResponse', 'ErrorUpdateAnimals', 'ErrorUpdateAnimalRecord', 'UpdatedAnimals',
                      'SuccessUpdateAnimalRecord', None),
    'RegisterAnimals': ('RegisterAnimalsResponse', 'ErrorTagRecords', 'ErrorTagRecord', 'SuccessTagRecords',
                        'SuccessTagRecord', 'TagRecord'),
}


class Fault(Exception):
    pass


def local(el):
    return el.tag.rsplit('}', 1)[-1]


def valid_nait_number(n):
    if not re.match(r'^\d{4,}$', n):
        return False
    total = sum(int(d) * (3 if i % 2 == 0 else 1) for i, d in enumerate(reversed(n[:-1])))
    return (10 - total % 10) % 10 == int(n[-1])


def check(record):
    """(code, reason) for a failing record, else None."""
    fields = [(local(f), (f.text or '').strip()) for f in record.iter() if f.get(NIL) != 'true']
    for name, value in fields:
        if name in TAG_FIELDS and re.sub(r'\D', '', value).endswith('13'):
            return 1, 'Tag %s is not registered with NAIT' % value
    for name, value in fields:
        if name in NUMBER_FIELDS and not valid_nait_number(value):
            return 2, 'NAIT number %s is not valid' % value
    return None


def emit(el):
    """The element again, its own namespace given by the prefix c (Common) or none (the response namespace)."""
    name = ('c:' if el.tag.startswith('{' + COMMON + '}') else '') + local(el)
    if el.get(NIL) == 'true':
        return '<%s i:nil="true"/>' % name
    return '<%s>%s%s</%s>' % (name, escape(el.text or '') if len(el) == 0 else '', ''.join(emit(c) for c in el), name)


def answer(action, body):
    if action not in OPS:
        raise Fault('The message with Action \'%s\' cannot be processed at the receiver.' % action)
    response, err_list, err_item, ok_list, ok_item, echo = OPS[action]
    records = list(body[0]) if len(body) else []
    errors, successes = [], []
    for seq, record in enumerate(records, 1):
        failed = check(record)
        if failed is None:
            successes.append('<%s><SubmittedRecordSequenceNumber>%d</SubmittedRecordSequenceNumber>%s</%s>'
                             % (ok_item, seq, '<Success>true</Success>' if echo else '', ok_item))
        elif echo:
            errors.append('<%s><SubmittedRecordSequenceNumber>%d</SubmittedRecordSequenceNumber><ErrorCode>%d'
                          '</ErrorCode><ErrorDesc>%s</ErrorDesc><%s>%s</%s></%s>'
                          % (err_item, seq, failed[0], escape(failed[1]), echo, ''.join(emit(c) for c in record),
                             echo, err_item))
        else:
            errors.append('<%s><SubmittedRecordSequenceNumber>%d</SubmittedRecordSequenceNumber><ErrorDesc>%s'
                          '</ErrorDesc></%s>' % (err_item, seq, escape(failed[1]), err_item))
    xml = ('<%s xmlns="%s" xmlns:c="%s" xmlns:i="http://www.w3.org/2001/XMLSchema-instance"><%s>%s</%s><%s>%s</%s></%s>'
           % (response, NS, COMMON, err_list, ''.join(errors), err_list, ok_list, ''.join(successes), ok_list,
              response))
    return xml, len(successes), len(errors)


def envelope(content):
    return ('<s:Envelope xmlns:s="%s"><s:Body>%s</s:Body></s:Envelope>' % (SOAP_NS, content)).encode('utf-8')


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_POST(self):
        data = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if self.path.split('?')[0] != PATH:
            return self.reply(404, b'Not found', 'text/plain')
        action = self.headers.get('SOAPAction', '').strip().strip('"').rsplit('/', 1)[-1]
        stamp = datetime.datetime.now().strftime('%H:%M:%S')
        try:
            try:
                root = ET.fromstring(data.lstrip(b'\xef\xbb\xbf'))
            except ET.ParseError as e:
                raise Fault('The request is not well-formed XML: %s' % e)
            header = next((c for c in root if local(c) == 'Header'), [])
            body = next((c for c in root if local(c) == 'Body'), [])
            creds = {local(h): (h.text or '') for h in header}
            if creds.get('UserName') != self.server.user or creds.get('Password') != self.server.password:
                raise Fault('Login failed')
            body = list(body)
            if not action and body:
                action = re.sub('Request$', '', local(body[0]))
            xml, ok, failed = answer(action, body[0] if body else [])
        except Fault as f:
            sys.stderr.write('%s NAIT %s: fault %s\n' % (stamp, action, f))
            return self.reply(500, envelope('<s:Fault><faultcode>s:Client</faultcode><faultstring xml:lang="en-US">'
                                            '%s</faultstring></s:Fault>' % escape(str(f))))
        sys.stderr.write('%s NAIT %s: %d success, %d failure\n' % (stamp, action, ok, failed))
        self.reply(200, envelope(xml))

    def reply(self, status, payload, ctype='text/xml; charset=utf-8'):
        self.send_response(status)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)

    def log_message(self, *args):
        pass


def main():
    ap = argparse.ArgumentParser(description='NAIT registry stand-in on 127.0.0.1')
    ap.add_argument('--port', type=int, default=8082)
    ap.add_argument('--user', default='test')
    ap.add_argument('--password', default='test')
    a = ap.parse_args()
    server = ThreadingHTTPServer(('127.0.0.1', a.port), Handler)
    server.user, server.password = a.user, a.password
    sys.stderr.write('NAIT stand-in on http://127.0.0.1:%d%s (user %s)\n' % (a.port, PATH, a.user))
    server.serve_forever()


if __name__ == '__main__':
    main()
