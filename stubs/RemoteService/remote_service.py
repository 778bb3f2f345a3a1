#!/usr/bin/env python3
"""Stand-in for the remote services 008 (MicroPhocus) talks to: the login service, the logger
host service (upload / download), the Firebase realtime database holding the DMA names, and the
SOAP logger service (GetUserID, UploadConfig).

It listens on 127.0.0.1 only, keeps in memory what it is sent and answers from it:
  POST /login                 {Username, Password} -> the user (with Selected) and accounts
  POST /host/upload           a LoggerDataTransfer -> a JSON string
  POST /host/downloadBySerial {UserID, Serial, DateFrom, DateTo} -> that logger within the dates
  POST /host/download         {UserID, DateFrom, DateTo} -> the user's loggers within the dates
  PUT  /{path}.json           stores a JSON value at path (Firebase REST write)
  GET  /{path}.json           reads it; orderBy="$key", startAt="x", limitToFirst=n as Firebase does
  POST (SOAPAction header)    GetUserID(Username, Password), UploadConfig(serial, config); an
                              uploaded config is kept under configs/{serial}, read with GET.

  python3 remote_service.py --username NAME --password SECRET [--port N] [--account-id GUID]

The port is chosen free when not given; the first line printed is "listening on http://127.0.0.1:N/".
"""
import argparse
import json
import re
import sys
import threading
import uuid
import xml.etree.ElementTree as ET
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

STORED_DATE = "%Y-%m-%d %H:%M:%S"
# The client writes request dates as dd|MM|yyyy-HH:mm:ss with its culture's time separator.
REQUEST_DATE = re.compile(r"(\d{2})\|(\d{2})\|(\d{4})-(\d{2})\D(\d{2})\D(\d{2})$")
SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/"
SERVICE_NS = "http://tempuri.org/"


def request_date(text):
    m = REQUEST_DATE.match(text or "")
    if not m:
        raise ValueError("bad date: %r" % text)
    d, mo, y, h, mi, s = (int(g) for g in m.groups())
    return datetime(y, mo, d, h, mi, s)


def stored_date(text):
    return datetime.strptime(text.replace("T", " ")[:19], STORED_DATE)


class Store:
    def __init__(self, username, password, account_id):
        self.username, self.password = username, password
        self.user_id = str(uuid.uuid4())
        self.account = {"Id": account_id, "ParentId": None, "Name": username, "AccountType": 0,
                        "AccountRef": None, "Accounts": []}
        self.loggers = {}    # (UserID, Serial) -> LoggerDataTransfer as sent
        self.tree = {}       # Firebase-style JSON tree
        self.lock = threading.Lock()

    def login_ok(self, username, password):
        return username == self.username and password == self.password

    def auth_model(self):
        user = {"Id": self.user_id, "CustomerId": self.account["Id"], "Username": self.username,
                "Name": self.username, "Email": None, "AccountType": 0, "ForcePassword": False,
                "Culture": None, "RoleId": None, "LockoutWarning": False, "LockoutEnabled": False,
                "Accounts": [self.account], "Selected": self.account}
        return {"User": user, "Accounts": [self.account]}

    def upload(self, logger):
        key = (str(logger.get("UserID")).lower(), logger.get("Serial"))
        with self.lock:
            kept = self.loggers.setdefault(key, dict(logger, Epochs=[], Deployments=[]))
            kept.update({k: v for k, v in logger.items() if k not in ("Epochs", "Deployments")})
            # Epochs are the same when their start matches, deployments when their time does.
            merge(kept["Epochs"], logger.get("Epochs") or [], "StartDate")
            merge(kept["Deployments"], logger.get("Deployments") or [], "Timestamp")
            return "Logger %s: %d epochs, %d deployments stored" % (
                logger.get("Serial"), len(kept["Epochs"]), len(kept["Deployments"]))

    def download(self, user_id, serial, begin, end):
        """The user's loggers (one serial, or all when serial is None) with the epochs and
        deployments between begin and end inclusive."""
        with self.lock:
            found = []
            for (uid, ser), logger in sorted(self.loggers.items(), key=lambda kv: kv[0][1]):
                if uid != str(user_id).lower() or (serial is not None and ser != serial):
                    continue
                within = lambda item, field: begin <= stored_date(item[field]) <= end
                found.append(dict(logger,
                                  Epochs=[e for e in logger["Epochs"] if within(e, "StartDate")],
                                  Deployments=[d for d in logger["Deployments"] if within(d, "Timestamp")]))
            return found

    def node(self, path, create=False):
        parts = [p for p in path.strip("/").split("/") if p]
        node = self.tree
        for part in parts[:-1]:
            if not isinstance(node.get(part), dict):
                if not create:
                    return None, None
                node[part] = {}
            node = node[part]
        return node, (parts[-1] if parts else None)

    def put(self, path, value):
        with self.lock:
            parent, key = self.node(path, create=True)
            if key is None:
                self.tree = value if isinstance(value, dict) else {}
            elif value is None:
                parent.pop(key, None)
            else:
                parent[key] = value

    def get(self, path, query):
        with self.lock:
            parent, key = self.node(path)
            value = self.tree if key is None else (parent or {}).get(key)
            if not isinstance(value, dict) or "orderBy" not in query:
                return value
            if json.loads(query["orderBy"][0]) != "$key":
                raise ValueError("only orderBy=\"$key\" is served")
            keys = sorted(value)
            if "startAt" in query:
                start = json.loads(query["startAt"][0])
                keys = [k for k in keys if k >= start]
            if "endAt" in query:
                end = json.loads(query["endAt"][0])
                keys = [k for k in keys if k <= end]
            if "limitToFirst" in query:
                keys = keys[:int(query["limitToFirst"][0])]
            return {k: value[k] for k in keys}


def merge(kept, sent, field):
    index = {item.get(field): i for i, item in enumerate(kept)}
    for item in sent:
        if item.get(field) in index:
            kept[index[item.get(field)]] = item
        else:
            index[item.get(field)] = len(kept)
            kept.append(item)


def xml_value(element):
    """A DataContract element as JSON-like data: children by local name, nil as None."""
    if element.get("{http://www.w3.org/2001/XMLSchema-instance}nil") == "true":
        return None
    children = list(element)
    if not children:
        return element.text or ""
    names = [c.tag.split("}")[-1] for c in children]
    # A collection holds items all named after their type, e.g. EpochConfigDataTransfer.
    if len(set(names)) == 1 and (len(names) > 1 or names[0].endswith("DataTransfer")):
        return [xml_value(c) for c in children]
    return {n: xml_value(c) for n, c in zip(names, children)}


class Handler(BaseHTTPRequestHandler):
    store = None

    def log_message(self, fmt, *args):
        sys.stderr.write("remote_service: " + (fmt % args) + "\n")

    def body(self):
        length = int(self.headers.get("Content-Length") or 0)
        return self.rfile.read(length) if length else b""

    def reply(self, status, text, content_type="application/json; charset=utf-8"):
        data = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        # Each connection serves one request; said outright, so that a client does not reuse it.
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(data)

    def reply_json(self, status, value):
        self.reply(status, json.dumps(value))

    def do_GET(self):
        url = urlsplit(self.path)
        if not url.path.endswith(".json"):
            return self.reply_json(404, None)
        try:
            self.reply_json(200, self.store.get(url.path[:-5], parse_qs(url.query)))
        except ValueError as e:
            self.reply_json(400, {"error": str(e)})

    def do_PUT(self):
        url = urlsplit(self.path)
        if not url.path.endswith(".json"):
            return self.reply_json(404, None)
        value = json.loads(self.body() or b"null")
        self.store.put(url.path[:-5], value)
        self.reply_json(200, value)

    def do_POST(self):
        if self.headers.get("SOAPAction"):
            return self.soap(self.headers.get("SOAPAction").strip('"'), self.body())
        path = re.sub("/+", "/", urlsplit(self.path).path).rstrip("/")
        try:
            request = json.loads(self.body() or b"null")
        except ValueError:
            return self.reply_json(400, None)
        store = self.store
        try:
            if path == "/login":
                if store.login_ok(request.get("Username"), request.get("Password")):
                    return self.reply_json(200, store.auth_model())
                return self.reply_json(401, {"User": None, "Accounts": None})
            if path == "/host/upload":
                return self.reply_json(200, store.upload(request))
            if path in ("/host/downloadBySerial", "/host/download"):
                begin, end = request_date(request["DateFrom"]), request_date(request["DateTo"])
                if path == "/host/download":
                    return self.reply_json(200, store.download(request["UserID"], None, begin, end))
                found = store.download(request["UserID"], request["Serial"], begin, end)
                return self.reply_json(200 if found else 404, found[0] if found else None)
        except (KeyError, ValueError, TypeError) as e:
            return self.reply_json(400, {"error": str(e)})
        self.reply_json(404, None)

    def soap(self, action, body):
        operation = action.rsplit("/", 1)[-1]
        envelope = ET.fromstring(body)
        call = envelope.find("{%s}Body" % SOAP_NS)[0]
        args = {c.tag.split("}")[-1]: c for c in call}
        if operation == "GetUserID":
            ok = self.store.login_ok(args["Username"].text, args["Password"].text)
            result = ("<GetUserIDResult>%s</GetUserIDResult><valid>%d</valid>"
                      % (self.store.user_id if ok else uuid.UUID(int=0), 0 if ok else -1))
        elif operation == "UploadConfig":
            config = xml_value(args["config"])
            # A configuration is taken only from the logged-in user.
            ok = isinstance(config, dict) and str(config.get("UserId")).lower() == self.store.user_id
            if ok:
                self.store.put("configs/" + args["serial"].text, config)
            result = "<UploadConfigResult>%s</UploadConfigResult>" % ("true" if ok else "false")
        else:
            return self.reply(500, "unknown operation " + operation, "text/plain")
        self.reply(200, '<s:Envelope xmlns:s="%s"><s:Body><%sResponse xmlns="%s">%s</%sResponse>'
                        '</s:Body></s:Envelope>' % (SOAP_NS, operation, SERVICE_NS, result, operation),
                   "text/xml; charset=utf-8")


def main():
    parser = argparse.ArgumentParser(description=__doc__.split("\n")[0])
    parser.add_argument("--port", type=int, default=0)
    parser.add_argument("--username", required=True)
    parser.add_argument("--password", required=True)
    parser.add_argument("--account-id", default=str(uuid.uuid4()))
    args = parser.parse_args()
    Handler.store = Store(args.username, args.password, args.account_id)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("listening on http://127.0.0.1:%d/" % server.server_port, flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
