#!/usr/bin/python3
"""Stand-in for the maker's update server, so that UpdateEngine runs against this machine.

It answers ReceiveUpdate.asmx and ReceiveGalroza.asmx over HTTP (SOAP 1.1, document/literal, namespace
http://tempuri.org/; a GET answers 200) and serves the same data folder over FTP (pyftpdlib).
Every answer is computed from the data folder:

  <Corp>/Update/<version>/<ID>_<name>  the files of an update, zipped when its details are asked
  <Corp>/Update/<version>.txt          one line a file, "ID;DestFile;DestFolder"; a line "GALROZA"
                                       says that the add-on files changed with this version
  <Corp>/Galroza/<file>                the add-on files, zipped when their details are asked
  <Corp>/Galroza.txt                   one line an add-on file, "ServerFile;DestFolder"
  <Corp>/Config/, loader folders       what the program fetches over FTP

The latest version of a corporation is its highest <version> folder, compared part by part as
numbers. A file named NAME.adcr.xml is served as NAME.adcr, XOR-keyed with "DCR" as the program
reads it, so that the data folder holds text files only.

usage: /usr/bin/python3 stubs/updateserver.py DATA [HTTP_PORT [FTP_PORT [USER [PASSWORD]]]]
Ends on Ctrl-C, or when its standard input is a pipe that is closed.
"""
import base64, logging, os, re, shutil, stat, sys, tempfile, threading, zipfile
import xml.etree.ElementTree as ET
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

SOAP = '{http://schemas.xmlsoap.org/soap/envelope/}'
ENVELOPE = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"'
            ' xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">'
            '<soap:Body>%s</soap:Body></soap:Envelope>')
WORK = tempfile.mkdtemp(prefix='updateserver-')
ROOT = os.path.join(WORK, 'data')
ZIPS = os.path.join(WORK, 'zips')


def copy_data(data):
    shutil.copytree(data, ROOT)
    os.mkdir(ZIPS)
    for folder, _, files in os.walk(ROOT):
        for name in files:
            if name.endswith('.adcr.xml'):
                path = os.path.join(folder, name)
                with open(path, 'rb') as f:
                    plain = f.read().strip()
                with open(path[:-4], 'wb') as f:
                    f.write(bytes(b ^ b'DCR'[i % 3] for i, b in enumerate(plain)))
                os.remove(path)


def rows(path):
    with open(path) as f:
        return [line.strip().split(';') for line in f if line.strip()]


def file_date(path):
    return datetime.fromtimestamp(os.path.getmtime(path)).strftime('%Y-%m-%dT%H:%M:%S')


def make_zip(folder, name):
    path = os.path.join(ZIPS, name)
    with zipfile.ZipFile(path, 'w', zipfile.ZIP_DEFLATED) as z:
        for parent, _, files in os.walk(folder):
            for file in sorted(files):
                z.write(os.path.join(parent, file), os.path.relpath(os.path.join(parent, file), folder))
    return {'FullName': 'Updates\\' + name, 'iSize': os.path.getsize(path)}


def update_folder(corp):
    return os.path.join(ROOT, corp, 'Update')


def latest_version(corp):
    folder = update_folder(corp)
    versions = [v for v in os.listdir(folder) if os.path.isdir(os.path.join(folder, v))]
    return max(versions, key=lambda v: [int(p) for p in v.split('.')])


def update_details(corp, version, os_bit):
    return make_zip(os.path.join(update_folder(corp), version), '%s_%s.zip' % (corp, version))


def version_rows(corp):
    return rows(os.path.join(update_folder(corp), latest_version(corp) + '.txt'))


def is_galroza_updated(corp):
    return ['GALROZA'] in version_rows(corp)


def log_list(corp):
    folder = os.path.join(update_folder(corp), latest_version(corp))
    logs = []
    for row in version_rows(corp):
        if len(row) == 3:
            file = [f for f in os.listdir(folder) if f.startswith(row[0] + '_')][0]
            logs.append(('DLog', {'ID': row[0], 'DestFile': row[1], 'DestFolder': row[2],
                                  'FileDate': file_date(os.path.join(folder, file))}))
    return logs


def galroza_details(corp):
    return make_zip(os.path.join(ROOT, corp, 'Galroza'), '%s_GALROZA.zip' % corp)


def galroza_list(corp):
    return [('DGalroza', {'ServerFile': row[0], 'DestFolder': row[1],
                          'FileDate': file_date(os.path.join(ROOT, corp, 'Galroza', row[0]))})
            for row in rows(os.path.join(ROOT, corp, 'Galroza.txt'))]


def download(file_name, offset, buffer_size):
    path = os.path.join(ZIPS, re.split(r'[\\/]', file_name)[-1])
    if not os.path.isfile(path):
        return b'\0'
    with open(path, 'rb') as f:
        f.seek(int(offset))
        return f.read(int(buffer_size))


SERVICES = {
    '/ReceiveUpdate.asmx': {'GetLatestVersion': latest_version, 'GetUpdateDetails': update_details,
                            'IsGALROZAUpdated': is_galroza_updated, 'GetLogList': log_list, 'DownloadUpdate': download},
    '/ReceiveGalroza.asmx': {'GetGalrozaDetails': galroza_details, 'GetLogList': galroza_list, 'DownloadUpdate': download},
}


def to_xml(value):
    if isinstance(value, bool):
        return 'true' if value else 'false'
    if isinstance(value, bytes):
        return base64.b64encode(value).decode()
    if isinstance(value, dict):
        return ''.join('<%s>%s</%s>' % (k, to_xml(v), k) for k, v in value.items())
    if isinstance(value, list):
        return ''.join('<%s>%s</%s>' % (t, to_xml(v), t) for t, v in value)
    return escape(str(value))


class Handler(BaseHTTPRequestHandler):
    def service(self):
        return SERVICES.get(self.path.split('?')[0])

    def answer(self, status, body):
        data = body.encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        self.answer(200 if self.service() else 404, '<html><body>%s</body></html>' % escape(self.path))

    def do_POST(self):
        body = self.rfile.read(int(self.headers['Content-Length']))
        try:
            call = ET.fromstring(body).find(SOAP + 'Body')[0]
            method = call.tag.split('}')[-1]
            result = to_xml(self.service()[method](*[c.text or '' for c in call]))
            self.answer(200, ENVELOPE % '<{0}Response xmlns="http://tempuri.org/"><{0}Result>{1}</{0}Result></{0}Response>'.format(method, result))
        except Exception as e:
            self.answer(500, ENVELOPE % ('<soap:Fault><faultcode>soap:Server</faultcode><faultstring>%s: %s</faultstring></soap:Fault>'
                                         % (type(e).__name__, escape(str(e)))))


def main(data, http_port='8731', ftp_port='2121', user='updater', password='updater'):
    logging.basicConfig(level=logging.WARNING)
    copy_data(data)
    authorizer = DummyAuthorizer()
    authorizer.add_user(user, password, ROOT, perm='elr')
    FTPHandler.authorizer = authorizer
    ftp = FTPServer(('127.0.0.1', int(ftp_port)), FTPHandler)
    http = ThreadingHTTPServer(('127.0.0.1', int(http_port)), Handler)
    threading.Thread(target=ftp.serve_forever, daemon=True).start()
    if stat.S_ISFIFO(os.fstat(0).st_mode):
        threading.Thread(target=lambda: (sys.stdin.read(), http.shutdown()), daemon=True).start()
    print('serving %s: http://127.0.0.1:%s, ftp://127.0.0.1:%s' % (data, http_port, ftp_port), flush=True)
    try:
        http.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        shutil.rmtree(WORK, ignore_errors=True)


if __name__ == '__main__':
    main(*sys.argv[1:])
