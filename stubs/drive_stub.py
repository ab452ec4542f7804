#!/usr/bin/env python3
"""Stand-in for Google's Drive v3 REST server, which can't be reached here.

Serves, on 127.0.0.1, the calls that GoogleDriveClient's requests make, keeping what it is given in memory:
  GET   /drive/v3/files?q='<id>' in parents&fields=...   files.list (parent "root" for the drive's top), 100 a page
                                                         unless pageSize says otherwise, the next from pageToken
  POST  /drive/v3/files                                  files.create of a folder (metadata only)
  POST  /upload/drive/v3/files?uploadType=resumable      files.create of a file, then PUTs of its content
  PATCH /upload/drive/v3/files/<id>?uploadType=resumable files.update of a file, then PUT of its content
  PATCH /drive/v3/files/<id>                             files.update of metadata only (e.g. trashed)
  GET   /drive/v3/files/<id>?alt=media                   files.get of the content; Google Docs types have none (403)
  GET   /drive/v3/about?fields=storageQuota              the quota it was started with, usage from the files;
                                                         content that would pass the quota is refused (403)
Point the client at it with the GoogleDriveBaseUri setting: http://127.0.0.1:PORT/drive/v3/
Usage: drive_stub.py --port 8767 [--quota 1000000]
"""
import argparse, gzip, json, re, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, required=True)
parser.add_argument("--quota", type=int, default=1000000)
args = parser.parse_args()
files, contents, sessions = {}, {}, {}


def view(item, fields):
    """The item with only the fields asked for, as "files(id, name)" or "id" name them."""
    match = re.search(r"files\((.*?)\)", fields or "")
    names = match.group(1) if match else fields
    if not names:
        names = "kind, id, name, mimeType"
    return {k: item[k] for k in (n.strip() for n in names.split(",")) if k in item}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def route(self):
        url = urlparse(self.path)
        return url.path, {k: v[0] for k, v in parse_qs(url.query).items()}

    def body(self):
        data = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        return gzip.decompress(data) if self.headers.get("Content-Encoding") == "gzip" else data

    def do_GET(self):
        path, query = self.route()
        if path.endswith("/about"):
            usage = sum(len(c) for c in contents.values())
            return self.reply({"storageQuota": {"limit": str(args.quota), "usage": str(usage)}})
        if path.endswith("/files"):
            parent = re.match(r"'(.*)' in parents", query.get("q", "")).group(1)
            found = [view(f, query.get("fields")) for f in files.values() if parent in f["parents"]]
            start, size = int(query.get("pageToken", 0)), int(query.get("pageSize", 100))
            page = {"kind": "drive#fileList", "files": found[start:start + size]}
            if start + size < len(found):
                page["nextPageToken"] = str(start + size)
            return self.reply(page)
        file_id = path.rsplit("/", 1)[1]
        if file_id not in files:
            return self.send_error(404)
        if query.get("alt") == "media":
            if files[file_id]["mimeType"].startswith("application/vnd.google-apps."):
                return self.error(403, "fileNotDownloadable", "Only files with binary content can be downloaded.")
            return self.reply(contents.get(file_id, b""), "application/octet-stream")
        self.reply(view(files[file_id], query.get("fields")))

    def do_POST(self):
        path, query = self.route()
        metadata = json.loads(self.body() or b"{}")
        item = {"kind": "drive#file", "id": uuid.uuid4().hex, "name": metadata.get("name"), "trashed": False,
                "mimeType": metadata.get("mimeType", "application/octet-stream"),
                "parents": metadata.get("parents") or ["root"]}
        if path.startswith("/upload/"):
            return self.start_session(item, query)
        files[item["id"]] = item
        self.reply(view(item, query.get("fields")))

    def do_PATCH(self):
        path, query = self.route()
        file_id = path.rsplit("/", 1)[1]
        if file_id not in files:
            return self.send_error(404)
        metadata = json.loads(self.body() or b"{}")
        item = dict(files[file_id], **{k: v for k, v in metadata.items() if k in ("name", "mimeType", "trashed")})
        if path.startswith("/upload/"):
            return self.start_session(item, query)
        files[file_id] = item
        self.reply(view(item, query.get("fields")))

    def start_session(self, item, query):
        session = uuid.uuid4().hex
        sessions[session] = (item, query.get("fields"), b"")
        self.send_response(200)
        self.send_header("Location", "http://127.0.0.1:%d/upload/drive/v3/files?uploadType=resumable&upload_id=%s" % (args.port, session))
        self.send_header("Content-Length", "0")
        self.end_headers()

    def do_PUT(self):
        """One chunk of the content: "Content-Range: bytes 0-9/20" (or ".../*") for a part, the last one names the size."""
        path, query = self.route()
        session = query.get("upload_id")
        if session not in sessions:
            return self.send_error(404)
        item, fields, data = sessions[session]
        data += self.body()
        total = re.match(r"bytes [^/]*/(\S+)", self.headers.get("Content-Range", "bytes */%d" % len(data))).group(1)
        if total != str(len(data)):
            sessions[session] = (item, fields, data)
            self.send_response(308)
            self.send_header("Range", "bytes=0-%d" % (len(data) - 1))
            self.send_header("Content-Length", "0")
            return self.end_headers()
        del sessions[session]
        if sum(len(c) for i, c in contents.items() if i != item["id"]) + len(data) > args.quota:
            return self.error(403, "storageQuotaExceeded", "The user's Drive storage quota has been exceeded.")
        item["size"] = str(len(data))
        if "." in item["name"]:
            item["fileExtension"] = item["name"].rsplit(".", 1)[1]
            item["fullFileExtension"] = item["name"].split(".", 1)[1]
        files[item["id"]], contents[item["id"]] = item, data
        self.reply(view(item, fields))

    def error(self, code, reason, message):
        """An error in the form Google's servers give it."""
        self.reply({"error": {"code": code, "message": message, "errors": [{"domain": "global", "reason": reason, "message": message}]}}, status=code)

    def reply(self, answer, content_type="application/json; charset=UTF-8", status=200):
        data = answer if isinstance(answer, bytes) else json.dumps(answer).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
