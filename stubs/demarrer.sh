#!/usr/bin/env bash
# Starts sauv_bd here with all it needs from stubs/ (the README's start command):
# the stand-ins of stubs/serveurs.sh with a demo folder (catalogue gestion_commerciale with a societe row,
# FTP user sauvbd and its home, www.google.com), sauv_bd.exe.config pointed at them, then the program
# under Xvfb (or the DISPLAY it is given) with the Windows paths stand-in, the proxy and LANG=fr_FR.UTF-8.
# The servers stop when the program ends. Demo folder: $SAUVBD_DEMO, else /tmp/sauv_bd_demo.
set -e
RACINE=$(cd "$(dirname "$0")/.." && pwd)
DEMO=${SAUVBD_DEMO:-/tmp/sauv_bd_demo}
BIN=$RACINE/src/bin/Debug/net48
[ -f "$BIN/sauv_bd.exe" ] || dotnet build "$RACINE/sauv_bd.sln"

source "$RACINE/stubs/serveurs.sh" "$DEMO"
trap arreter_serveurs EXIT

python3 - "$DEMO" "$BIN/sauv_bd.exe.config" "$PORT_WEB" "$PORT_SQL" "$PORT_FTP" <<'PY'
import os, re, sqlite3, sys
demo, config, port_web, port_sql, port_ftp = sys.argv[1:]
base = sqlite3.connect(os.path.join(demo, "bases", "gestion_commerciale.db"))
base.execute("CREATE TABLE IF NOT EXISTS societe (soc_id INTEGER, soc_nom_courant TEXT, soc_raison_sociale TEXT)")
if not base.execute("SELECT COUNT(*) FROM societe").fetchone()[0]:
    base.execute("INSERT INTO societe VALUES (1, 'Demo', 'Societe de demonstration')")
base.commit()
os.makedirs(os.path.join(demo, "web", "www.google.com"), exist_ok=True)
open(os.path.join(demo, "web", "www.google.com", "index.html"), "w").write("<html>google</html>")
texte = open(config, encoding="utf-8").read()
texte = re.sub(r'(key="lien_api_sauvegarde" value=")[^"]*', r"\g<1>http://127.0.0.1:%s/api/DonneesClientSauvegarde" % port_web, texte)
texte = re.sub(r'(name="sql" connectionString=")[^"]*', r"\1Data Source={0};Initial Catalog={1};User ID=sa;Password=sauvbd;ConnectRetryCount=0", texte)
open(config, "w", encoding="utf-8").write(texte)
# Paramètres de démonstration (modifiables dans "Paramétres", mot de passe admin)
travail = os.path.join(demo, "travail")
os.makedirs(travail, exist_ok=True)
if not os.path.exists(os.path.join(travail, "configuration_sauvBd.xml")):
    open(os.path.join(travail, "configuration_sauvBd.xml"), "w").write(f"""<?xml version="1.0" encoding="utf-8"?>
<Parametres_sauvegarde>
  <sauvegarde_bdd>true</sauvegarde_bdd><bdd_serveur>127.0.0.1,{port_sql}</bdd_serveur>
  <sauvegarde_ftp>true</sauvegarde_ftp><serveurFTP>127.0.0.1:{port_ftp}</serveurFTP>
  <login>sauvbd</login><password>sauvbd</password><sousrep>demo</sousrep>
  <sauvegarde_local>true</sauvegarde_local><path>{demo}/copies/</path>
</Parametres_sauvegarde>
""")
    open(os.path.join(travail, "Liste_catalogue_sauvBd.xml"), "w").write(
        "<ArrayOfCatalogue><Catalogue><Nom>gestion_commerciale</Nom></Catalogue></ArrayOfCatalogue>\n")
PY

cd "$DEMO/travail"
echo "Serveur SQL 127.0.0.1,$PORT_SQL (catalogue gestion_commerciale) - FTP 127.0.0.1:$PORT_FTP (sauvbd / sauvbd) - dossier $DEMO"
export LANG=fr_FR.UTF-8 http_proxy=http://127.0.0.1:$PORT_WEB no_proxy=127.0.0.1,localhost
if [ -n "$DISPLAY" ]; then
    LD_PRELOAD=$WINPATHS_LIB mono "$BIN/sauv_bd.exe"
else
    LD_PRELOAD=$WINPATHS_LIB xvfb-run -a -s "-screen 0 1024x768x24" mono "$BIN/sauv_bd.exe"
fi
