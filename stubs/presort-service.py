#!/usr/bin/env python3
"""Stand-in for the presort service that CYDAREL_MoveCar asks which exit a parcel goes to.

Usage: python3 stubs/presort-service.py TABLE [PORT]
Listens on 127.0.0.1 (port 8028 by default, the one in ApiUrl) and answers
GET /OCR_GetPreSortPortBySectionCode with the exit that TABLE gives for the query's sectionCode,
as a bare integer; an unknown section code or another path gets 404. TABLE has one
"sectionCode exit" a line. Prints one line a request, with its query and the answer."""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit


class PresortHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        section = parse_qs(url.query).get("sectionCode", [""])[0]
        exit_no = TABLE.get(section) if url.path == "/OCR_GetPreSortPortBySectionCode" else None
        print("GET %s ?%s -> %s" % (url.path, url.query, exit_no or 404), flush=True)
        if exit_no is None:
            self.send_error(404)
            return
        body = exit_no.encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    with open(sys.argv[1], encoding="utf-8") as table:
        TABLE = dict(line.split() for line in table if line.strip())
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 8028
    HTTPServer(("127.0.0.1", port), PresortHandler).serve_forever()
