#!/usr/bin/env python3
"""Stand-in for the product's user web service (userservice.asmx), which can't be had here.

It knows the users it is started with (--user may be given more than once), with one password, and answers on 127.0.0.1:
  POST ...?getCredential/   form username, password -> JSON storage credentials for the local S3 stand-in
                                                         (moto_server), or an empty answer
  POST (SOAP) LoginUser     username, password      -> LoginUserResult holding {"email": ...}, or empty
Usage: userservice_stub.py --port 8765 --user me@example.com --password secret [--bucket ucloud-files]
"""
import argparse, json, re, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs
from xml.sax.saxutils import escape, unescape

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, required=True)
parser.add_argument("--user", required=True, action="append")
parser.add_argument("--password", required=True)
parser.add_argument("--bucket", default="ucloud-files")
args = parser.parse_args()
# The S3 stand-in takes any key pair; the user's files go under their own prefix.
credentials = {"AwsAccessKey": "AK" + uuid.uuid4().hex[:18].upper(), "AwsSecretKey": uuid.uuid4().hex,
               "Bucketname": args.bucket, "Uniquevalue": uuid.uuid4().hex + "-"}


def signed_in(username, password):
    return username in args.user and password == args.password


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        if "getCredential" in self.path:
            form = {k: v[0] for k, v in parse_qs(body).items()}
            answer = json.dumps(credentials) if signed_in(form.get("username"), form.get("password")) else ""
            self.reply(answer, "application/json")
        elif "LoginUser" in self.headers.get("SOAPAction", "") + body:
            field = lambda name: unescape((re.search(r"<(?:\w+:)?%s[^>]*>(.*?)</" % name, body, re.S) or [None, ""])[1])
            user = field("username")
            result = json.dumps({"email": user}) if signed_in(user, field("password")) else ""
            self.reply('<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/"><s:Body>'
                       '<LoginUserResponse xmlns="http://tempuri.org/"><LoginUserResult>%s</LoginUserResult>'
                       '</LoginUserResponse></s:Body></s:Envelope>' % escape(result), "text/xml; charset=utf-8")
        else:
            self.send_error(404)

    def reply(self, text, content_type):
        data = text.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
