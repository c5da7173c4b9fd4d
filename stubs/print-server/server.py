#!/usr/bin/env python3
"""Stand-in for the print server's REST interface, which cannot be had here.

Serves http://{server}/api/... on port 80 (set PRINT_SERVER_PORT to change it), as
src/iPrint/Net/iPrintCommunicator.cs calls it, from data.json beside this file. The server is told
apart by the request's Host header, so "localhost" and "127.0.0.1" are two servers.
  GET /api/login     200 when the Basic credentials are a user's, else 401
  GET /api/mobile    200 for a mobile-enabled server, else 500
  GET /api/printers  the server's printers: name, description, location, uri
  GET /api/options   the server's printing options
Credentials, when sent, must be right (401 otherwise). An unknown server or path answers 404.
"""
import base64
import json
import os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

DATA = json.load(open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "data.json")))


class Handler(BaseHTTPRequestHandler):
    def answer(self, code, body=None):
        data = json.dumps(body if body is not None else {"status": code}).encode()
        self.send_response(code)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def credentials(self):
        """(user, password) from a Basic Authorization header, or None when none was sent."""
        header = self.headers.get("Authorization", "")
        if not header.startswith("Basic "):
            return None
        user, _, password = base64.b64decode(header[6:]).decode("utf-8", "replace").partition(":")
        return user, password

    def do_GET(self):
        host = self.headers.get("Host", "").split(":")[0]
        server = DATA["servers"].get(host)
        if server is None:
            return self.answer(404)
        sent = self.credentials()
        valid = sent is not None and DATA["users"].get(sent[0]) == sent[1]
        if sent is not None and not valid:
            return self.answer(401)
        if self.path == "/api/login":
            return self.answer(200, {"user": sent[0]}) if valid else self.answer(401)
        if self.path == "/api/mobile":
            return self.answer(200, {"mobileEnabled": True}) if server["mobileEnabled"] else self.answer(500)
        if self.path == "/api/printers":
            return self.answer(200, server["printers"])
        if self.path == "/api/options":
            return self.answer(200, server["options"])
        return self.answer(404)


if __name__ == "__main__":
    ThreadingHTTPServer(("", int(os.environ.get("PRINT_SERVER_PORT", "80"))), Handler).serve_forever()
