#!/usr/bin/env python3
"""Stand-in for the outside servers MidaDor talks to, on 127.0.0.1:$MIDADOR_STUB_PORT (8642).

The program reaches it as its HTTP proxy (http_proxy=http://127.0.0.1:8642), so requests for the
code's own addresses arrive in absolute form, and directly as the Dropbox address
(Settings.Cloud_DropBoxAddress = http://127.0.0.1:8642). It answers:
  - the update server (https www.ValleZo.com/getupdates.php, so CONNECT, then TLS with the
    certificate in $MIDADOR_STUB_TLS, default tls/ beside this script, made with openssl at the
    first start; Mono must trust it: cert-sync tls/cert.pem) with the version in updates.json
    beside this script;
  - the licence server (https store.ValleZo.com, so CONNECT) with 403: it always refuses;
  - the static map service (maps.googleapis.com/maps/api/staticmap) with a plain PNG of the asked
    size (size=HEIGHTxWIDTH), its colour set by maptype;
  - Dropbox API v1 (/1/oauth2/token, /1/account/info, /1/files_put/auto/<path>), storing uploads
    under $MIDADOR_STUB_DIR (default dropbox/ beside this script).
Anything else gets 404. One line per request is printed to stdout.
"""
import json
import os
import secrets
import ssl
import struct
import subprocess
import time
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
PORT = int(os.environ.get("MIDADOR_STUB_PORT", "8642"))
STORE = os.path.abspath(os.environ.get("MIDADOR_STUB_DIR", os.path.join(HERE, "dropbox")))
MAP_COLOURS = {"roads": (236, 232, 224), "satellite": (40, 80, 40),
               "hybrid": (70, 90, 60), "terrain": (200, 190, 150)}
TLS = os.path.abspath(os.environ.get("MIDADOR_STUB_TLS", os.path.join(HERE, "tls")))
TOKENS = set()


def png(width, height, rgb):
    """A plain-fill RGB PNG."""
    def chunk(kind, data):
        return (struct.pack(">I", len(data)) + kind + data
                + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF))
    rows = (b"\x00" + bytes(rgb) * width) * height
    return (b"\x89PNG\r\n\x1a\n"
            + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))


def human_size(n):
    if n < 1024:
        return "%d bytes" % n
    if n < 1024 * 1024:
        return "%.1f KB" % (n / 1024)
    return "%.1f MB" % (n / 1024 / 1024)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"  # so .NET's "Expect: 100-continue" is answered at once

    def log_request(self, code="-", size="-"):
        print('%s "%s" %s' % (self.address_string(), self.requestline, code), flush=True)

    def reply(self, code, body=b"", ctype="application/json"):
        if isinstance(body, (dict, list)):
            body = json.dumps(body).encode()
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length", 0)))

    def authorized(self):
        auth = self.headers.get("Authorization", "")
        if auth.startswith("Bearer ") and auth[7:] in TOKENS:
            return True
        self.reply(401, {"error": "Missing or unknown access token"})
        return False

    def do_CONNECT(self):
        if self.path.lower() != "www.vallezo.com:443":
            self.close_connection = True
            return self.reply(403, b"", "text/plain")
        self.send_response(200, "Connection established")
        self.end_headers()
        self.connection = CONTEXT.wrap_socket(self.connection, server_side=True)
        self.rfile = self.connection.makefile("rb")
        self.wfile = self.connection.makefile("wb")

    def route(self):
        url = urlsplit(self.path)
        host = (url.hostname or self.headers.get("Host", "").split(":")[0]).lower()
        query = parse_qs(url.query)
        if self.command == "GET" and host == "www.vallezo.com" and url.path == "/getupdates.php" \
                and isinstance(self.connection, ssl.SSLSocket):
            with open(os.path.join(HERE, "updates.json"), "rb") as f:
                return self.reply(200, f.read())
        if self.command == "GET" and host == "maps.googleapis.com" and url.path == "/maps/api/staticmap":
            height, width = (int(v) for v in query.get("size", ["0x0"])[0].split("x"))
            if not (0 < width <= 4096 and 0 < height <= 4096):
                return self.reply(400, b"bad size", "text/plain")
            colour = MAP_COLOURS.get(query.get("maptype", [""])[0], (128, 128, 128))
            return self.reply(200, png(width, height, colour), "image/png")
        if self.command == "POST" and url.path == "/1/oauth2/token":
            self.body()
            token = secrets.token_hex(16)
            TOKENS.add(token)
            return self.reply(200, {"access_token": token, "token_type": "bearer"})
        if self.command == "GET" and url.path == "/1/account/info":
            if self.authorized():
                used = sum(os.path.getsize(os.path.join(d, n)) for d, _, ns in os.walk(STORE) for n in ns)
                self.reply(200, {"referral_link": "https://db.tt/stub", "display_name": "MidaDor Stub",
                                 "uid": 12345, "country": "US",
                                 "quota_info": {"shared": 0, "quota": 2 * 1024 ** 3, "normal": used}})
            return
        prefix = "/1/files_put/auto/"
        if self.command == "PUT" and url.path.startswith(prefix):
            data = self.body()
            if not self.authorized():
                return
            path = "/" + unquote(url.path[len(prefix):]).strip("/")
            target = os.path.abspath(os.path.join(STORE, path.lstrip("/")))
            if not target.startswith(STORE + os.sep):
                return self.reply(400, {"error": "Bad path"})
            os.makedirs(os.path.dirname(target), exist_ok=True)
            with open(target, "wb") as f:
                f.write(data)
            return self.reply(200, {"path": path, "bytes": len(data), "size": human_size(len(data)),
                                    "is_dir": False,
                                    "modified": time.strftime("%a, %d %b %Y %H:%M:%S +0000", time.gmtime())})
        self.reply(404, b"Not found", "text/plain")

    do_GET = do_POST = do_PUT = route


if __name__ == "__main__":
    os.makedirs(STORE, exist_ok=True)
    if not os.path.exists(os.path.join(TLS, "cert.pem")):
        os.makedirs(TLS, exist_ok=True)
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650",
                        "-subj", "/CN=www.ValleZo.com", "-addext", "subjectAltName=DNS:www.ValleZo.com",
                        "-keyout", os.path.join(TLS, "key.pem"), "-out", os.path.join(TLS, "cert.pem")],
                       check=True, capture_output=True)
    CONTEXT = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    CONTEXT.load_cert_chain(os.path.join(TLS, "cert.pem"), os.path.join(TLS, "key.pem"))
    server = ThreadingHTTPServer(("127.0.0.1", PORT), Handler)
    print("stub server on 127.0.0.1:%d, Dropbox folder %s" % (PORT, STORE), flush=True)
    server.serve_forever()
