#!/usr/bin/env bash
# Starts, on 127.0.0.1, what sauv_bd talks to here (for stubs/demarrer.sh and .ci/run):
#   - the SQL Server stand-in (stubs/sqlserver, port $PORT_SQL, one SQLite file per catalogue in $SAUVBD_DOSSIER/bases),
#   - the internet stand-in (stubs/internet, port $PORT_WEB, files in $SAUVBD_DOSSIER/web), HTTPS with a
#     certificate for www.backup-maj.example made here and trusted by Mono in the user store of $XDG_CONFIG_HOME,
#   - the real Pure-FTPd (port $PORT_FTP, user sauvbd / sauvbd, home $SAUVBD_DOSSIER/ftp holding files/),
# and builds the Windows paths stand-in (stubs/winpaths) into $SAUVBD_DOSSIER/winpaths.so, C:\ being $WINPATHS_ROOT/c.
# Usage: source stubs/serveurs.sh <dossier> ; arreter_serveurs stops them.
STUBS=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
export SAUVBD_DOSSIER=$(mkdir -p "$1" && cd "$1" && pwd)
export PORT_SQL=${PORT_SQL:-14330} PORT_WEB=${PORT_WEB:-8123} PORT_FTP=${PORT_FTP:-2121}
export WINPATHS_ROOT=$SAUVBD_DOSSIER/racine WINPATHS_LIB=$SAUVBD_DOSSIER/winpaths.so
mkdir -p "$SAUVBD_DOSSIER"/{bases,web,ftp/files,racine}
gcc -shared -fPIC -O2 -o "$WINPATHS_LIB" "$STUBS/winpaths/winpaths.c" -ldl

LD_PRELOAD=$WINPATHS_LIB python3 "$STUBS/sqlserver/serveur_tds.py" "$PORT_SQL" "$SAUVBD_DOSSIER/bases" > "$SAUVBD_DOSSIER/sqlserver.log" 2>&1 &
PIDS_SERVEURS=$!
export XDG_CONFIG_HOME=$SAUVBD_DOSSIER/config
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=www.backup-maj.example -addext subjectAltName=DNS:www.backup-maj.example \
    -keyout "$SAUVBD_DOSSIER/web.key" -out "$SAUVBD_DOSSIER/web.crt" 2> /dev/null
rm -rf "$XDG_CONFIG_HOME"/.mono/{certs,new-certs}   # le certificat de ce départ remplace celui d'un départ précédent
cert-sync --quiet --user "$SAUVBD_DOSSIER/web.crt" > /dev/null
python3 "$STUBS/internet/serveur_web.py" "$PORT_WEB" "$SAUVBD_DOSSIER/web" "$SAUVBD_DOSSIER/web.crt" "$SAUVBD_DOSSIER/web.key" > "$SAUVBD_DOSSIER/web.log" 2>&1 &
PIDS_SERVEURS="$PIDS_SERVEURS $!"

# Pure-FTPd : un utilisateur virtuel dont le dossier est $SAUVBD_DOSSIER/ftp
pkill -x pure-ftpd 2>/dev/null || true   # le service de Debian, s'il a été lancé par apt
chown -R nobody "$SAUVBD_DOSSIER/ftp"
rm -f "$SAUVBD_DOSSIER"/ftp.passwd "$SAUVBD_DOSSIER"/ftp.pdb
printf 'sauvbd\nsauvbd\n' | pure-pw useradd sauvbd -u "$(id -u nobody)" -g "$(id -g nobody)" -d "$SAUVBD_DOSSIER/ftp" \
    -f "$SAUVBD_DOSSIER/ftp.passwd" -F "$SAUVBD_DOSSIER/ftp.pdb" -m > /dev/null
pure-ftpd -S 127.0.0.1,"$PORT_FTP" -l puredb:"$SAUVBD_DOSSIER/ftp.pdb" -E -j -A -H -p 30000:30100 > "$SAUVBD_DOSSIER/ftp.log" 2>&1 &
PIDS_SERVEURS="$PIDS_SERVEURS $!"

arreter_serveurs() { kill $PIDS_SERVEURS 2>/dev/null; wait $PIDS_SERVEURS 2>/dev/null; }

# Attente des trois ports
for port in $PORT_SQL $PORT_WEB $PORT_FTP; do
    for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
