#!/usr/bin/env python3
"""Stand-in for Google's sign-in and Gmail servers, for Pogo LT's tests and runs on this machine.

One HTTPS server answers for accounts.google.com, oauth2.googleapis.com, www.googleapis.com and
gmail.googleapis.com (the caller maps them to this machine and trusts the certificate's CA):
  - POST oauth2.googleapis.com/token: grant_type refresh_token (a known, unrevoked refresh token
    gets a new access token) or authorization_code (a new grant);
  - POST oauth2.googleapis.com/revoke?token=: revokes the token's whole grant;
  - GET .../gmail/v1/users/me/profile, and the Gmail API's users.messages list (q as GmailApiClient
    builds it: "after: <unix s>, before: <unix s>, subject: <text>", paged with nextPageToken), get
    (format full) and attachments.get, for an unrevoked access token (else 401).
The mailbox is a folder: every *.eml file in --mail-dir is one message in --user's INBOX.
The consent screen is not rebuilt: sign-in starts from the --refresh-token an earlier consent gave.

  python3 server.py --cert CERT.pem --key KEY.pem --mail-dir DIR --user EMAIL --refresh-token TOKEN
                    [--host 127.0.0.1] [--port 443] [--page-size 3]
"""
import argparse, base64, email, email.policy, email.utils, hashlib, json, os, re, secrets, ssl, sys, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

SCOPE = "https://www.googleapis.com/auth/gmail.readonly"
GMAIL_PATH = re.compile(r"^/gmail/v1/users/([^/]+)/(profile|messages(?:/([^/]+)(?:/attachments/([^/]+))?)?)$")


class Grants:
    """Refresh tokens and the access tokens issued for them; revoking either revokes the grant."""

    def __init__(self, refresh_token):
        self.lock = threading.Lock()
        self.refresh = {refresh_token: set()}  # refresh token -> its access tokens
        self.access = {}                       # access token -> its refresh token

    def new_access(self, refresh_token):
        with self.lock:
            if refresh_token not in self.refresh:
                return None
            token = "ya29.standin-" + secrets.token_urlsafe(24)
            self.refresh[refresh_token].add(token)
            self.access[token] = refresh_token
            return token

    def new_grant(self):
        refresh_token = "1//standin-" + secrets.token_urlsafe(24)
        with self.lock:
            self.refresh[refresh_token] = set()
        return refresh_token, self.new_access(refresh_token)

    def revoke(self, token):
        with self.lock:
            refresh_token = self.access.get(token, token)
            if refresh_token not in self.refresh:
                return False
            for access_token in self.refresh.pop(refresh_token):
                del self.access[access_token]
            return True


def b64url(data):
    return base64.urlsafe_b64encode(data).decode("ascii")


def load_mailbox(folder):
    """{id: (message, date as unix seconds)} for every *.eml file in the folder."""
    box = {}
    for name in sorted(os.listdir(folder)):
        if name.endswith(".eml"):
            with open(os.path.join(folder, name), "rb") as f:
                msg = email.message_from_binary_file(f, policy=email.policy.default)
            msg_id = hashlib.sha1(name.encode()).hexdigest()[:16]
            box[msg_id] = (msg, email.utils.parsedate_to_datetime(str(msg["Date"])).timestamp())
    return box


def walk_parts(part, part_id=""):
    """(partId, part) over the MIME tree, numbered as Gmail does: "", "0", "1", "1.0", ..."""
    yield part_id, part
    if part.is_multipart():
        for i, child in enumerate(part.get_payload()):
            yield from walk_parts(child, f"{part_id}.{i}" if part_id else str(i))


def attachment_id(msg_id, part_id):
    return hashlib.sha1(f"{msg_id}/{part_id}".encode()).hexdigest()


def part_json(msg_id, part, part_id=""):
    result = {"partId": part_id, "mimeType": part.get_content_type(), "filename": part.get_filename() or "",
              "headers": [{"name": k, "value": str(v)} for k, v in part.items()]}
    if part.is_multipart():
        result["body"] = {"size": 0}
        result["parts"] = [part_json(msg_id, child, f"{part_id}.{i}" if part_id else str(i))
                           for i, child in enumerate(part.get_payload())]
    else:
        data = part.get_payload(decode=True) or b""
        result["body"] = {"size": len(data)}
        if result["filename"]:
            result["body"]["attachmentId"] = attachment_id(msg_id, part_id)
        else:
            result["body"]["data"] = b64url(data)
    return result


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def send_json(self, status, obj):
        body = json.dumps(obj).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=UTF-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def error(self, code, message):
        self.send_json(code, {"error": {"code": code, "message": message}})

    def do_POST(self):
        url = urlsplit(self.path)
        form = parse_qs(url.query)
        form.update(parse_qs(self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode()))
        p = {k: v[-1] for k, v in form.items()}
        if url.path == "/token":
            if p.get("grant_type") == "refresh_token":
                access_token = GRANTS.new_access(p.get("refresh_token"))
                if access_token is None:
                    return self.send_json(400, {"error": "invalid_grant", "error_description": "Token has been expired or revoked."})
                return self.send_json(200, {"access_token": access_token, "expires_in": 3599, "token_type": "Bearer", "scope": SCOPE})
            if p.get("grant_type") == "authorization_code" and p.get("code"):
                refresh_token, access_token = GRANTS.new_grant()
                return self.send_json(200, {"access_token": access_token, "refresh_token": refresh_token,
                                            "expires_in": 3599, "token_type": "Bearer", "scope": SCOPE})
            return self.send_json(400, {"error": "invalid_grant"})
        if url.path == "/revoke":
            if GRANTS.revoke(p.get("token")):
                return self.send_json(200, {})
            return self.send_json(400, {"error": "invalid_token"})
        self.error(404, "Not found.")

    def do_GET(self):
        url = urlsplit(self.path)
        p = {k: v[-1] for k, v in parse_qs(url.query).items()}
        m = GMAIL_PATH.match(url.path)
        if not m:
            return self.error(404, "Not found.")
        auth = self.headers.get("Authorization", "")
        token = auth[7:] if auth.startswith("Bearer ") else p.get("access_token")
        if token not in GRANTS.access:
            return self.error(401, "Request had invalid authentication credentials.")
        what, msg_id, att_id = m.group(2), m.group(3), m.group(4)
        box = load_mailbox(ARGS.mail_dir)
        if what == "profile":
            return self.send_json(200, {"emailAddress": ARGS.user, "messagesTotal": len(box),
                                        "threadsTotal": len(box), "historyId": "1"})
        if msg_id is None:
            return self.list_messages(box, p)
        if msg_id not in box:
            return self.error(404, "Requested entity was not found.")
        msg = box[msg_id][0]
        if att_id is None:
            return self.send_json(200, {"id": msg_id, "threadId": msg_id, "labelIds": ["INBOX"],
                                        "payload": part_json(msg_id, msg)})
        for part_id, part in walk_parts(msg):
            if part.get_filename() and attachment_id(msg_id, part_id) == att_id:
                data = part.get_payload(decode=True)
                return self.send_json(200, {"size": len(data), "data": b64url(data)})
        self.error(404, "Requested entity was not found.")

    def list_messages(self, box, p):
        q = p.get("q", "")
        after, before, subject = (re.search(pattern, q) for pattern in
                                  (r"after:\s*(\d+)", r"before:\s*(\d+)", r"subject:\s*(.*)$"))
        hits = sorted((-date, msg_id) for msg_id, (msg, date) in box.items()
                      if (not after or date >= int(after.group(1))) and (not before or date < int(before.group(1)))
                      and (not subject or subject.group(1).strip().lower() in str(msg["Subject"]).lower()))
        start = int(p.get("pageToken") or 0)
        size = min(int(p.get("maxResults") or 100), ARGS.page_size)
        result = {"resultSizeEstimate": len(hits)}
        if hits[start:start + size]:
            result["messages"] = [{"id": i, "threadId": i} for _, i in hits[start:start + size]]
        if start + size < len(hits):
            result["nextPageToken"] = str(start + size)
        self.send_json(200, result)

    def log_message(self, fmt, *args):
        sys.stderr.write("%s %s\n" % (self.headers.get("Host") if hasattr(self, "headers") else "", fmt % args))


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    for name in ("--cert", "--key", "--mail-dir", "--user", "--refresh-token"):
        parser.add_argument(name, required=True)
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=443)
    parser.add_argument("--page-size", type=int, default=3)
    ARGS = parser.parse_args()
    GRANTS = Grants(ARGS.refresh_token)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(ARGS.cert, ARGS.key)
    server = ThreadingHTTPServer((ARGS.host, ARGS.port), Handler)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print("google stand-in listening on %s:%d" % (ARGS.host, ARGS.port), flush=True)
    server.serve_forever()
