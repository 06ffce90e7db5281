#!/usr/bin/env python3
"""Stand-in for Pogo LT's update service (the updater cloud service), for runs and tests on this machine.

GET <any path>?ver=<installed version> compares the asked version with the latest version this
stand-in was started with, part by part as numbers, and answers AppUpdateResponse's JSON:
{"responseCode": "311", "version": ..., "uri": ...} when its version is newer, else {"responseCode": "412"}.

    python3 server.py --version 2.1.0.0 --uri https://downloads.example/pogolt/PogoLT.application [--port 8477]
"""
import argparse, json, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlparse, parse_qs


def parts(version):
    return [int(p) for p in version.split('.')] if version else []


def newer(offered, asked):
    a, b = parts(offered), parts(asked)
    n = max(len(a), len(b))
    return a + [0] * (n - len(a)) > b + [0] * (n - len(b))


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument('--version', required=True)
    ap.add_argument('--uri', required=True)
    ap.add_argument('--host', default='127.0.0.1')
    ap.add_argument('--port', type=int, default=8477)
    args = ap.parse_args()

    class Handler(BaseHTTPRequestHandler):
        def do_GET(self):
            asked = parse_qs(urlparse(self.path).query).get('ver', [''])[0]
            try:
                update = newer(args.version, asked)
            except ValueError:
                update = False
            answer = {'responseCode': '311', 'version': args.version, 'uri': args.uri} if update else {'responseCode': '412'}
            body = json.dumps(answer).encode()
            self.send_response(200)
            self.send_header('Content-Type', 'application/json')
            self.send_header('Content-Length', str(len(body)))
            self.end_headers()
            self.wfile.write(body)

    server = HTTPServer((args.host, args.port), Handler)
    print('update stand-in listening on %s:%d offering %s' % (args.host, args.port, args.version), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
