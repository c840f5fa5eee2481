#!/usr/bin/env python3
# Stand-in for the internet, used to run sauv_bd here: not the real web. The program reaches it as
# its HTTP proxy (http_proxy=http://127.0.0.1:<port>, no_proxy=127.0.0.1,localhost) for
# www.google.com (its connection check) and the update server www.backup-maj.example, and directly
# for the maker's API (setting lien_api_sauvegarde). A GET for http://<host>/<path> returns the file
# <dossier>/<host>/<path> (index.html for '/'), 404 when it is absent. A POST to
# /api/DonneesClientSauvegarde appends its JSON body as one line to <dossier>/DonneesClientSauvegarde.txt
# and answers 201. HTTPS goes through the proxy (CONNECT <host>:443): the tunnel is answered here, over TLS
# with the certificate <certificat> (made by stubs/serveurs.sh), and serves the same files.
# Usage: python3 serveur_web.py <port> <dossier> <certificat> <cle>
import os
import ssl
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

DOSSIER = os.path.abspath(sys.argv[2])
TLS = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
TLS.load_cert_chain(sys.argv[3], sys.argv[4])


class Gestionnaire(BaseHTTPRequestHandler):
    def _repondre(self, code, corps=b""):
        self.send_response(code)
        self.send_header("Content-Length", str(len(corps)))
        self.end_headers()
        self.wfile.write(corps)

    def do_GET(self):
        url = urlsplit(self.path)
        hote = url.hostname or self.headers.get("Host", "").split(":")[0]
        chemin = url.path.lstrip("/") or "index.html"
        fichier = os.path.normpath(os.path.join(DOSSIER, hote, chemin))
        if not fichier.startswith(DOSSIER + os.sep) or not os.path.isfile(fichier):
            return self._repondre(404)
        with open(fichier, "rb") as f:
            self._repondre(200, f.read())

    def do_CONNECT(self):
        self.send_response(200, "Connection established")
        self.end_headers()
        self.request = TLS.wrap_socket(self.connection, server_side=True)
        self.setup()
        self.close_connection = False

    def do_POST(self):
        corps = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if urlsplit(self.path).path.rstrip("/").lower() != "/api/donneesclientsauvegarde":
            return self._repondre(404)
        with open(os.path.join(DOSSIER, "DonneesClientSauvegarde.txt"), "ab") as f:
            f.write(corps.replace(b"\n", b" ") + b"\n")
        self._repondre(201)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Gestionnaire).serve_forever()
