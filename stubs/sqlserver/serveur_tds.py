#!/usr/bin/env python3
# Doublure de Microsoft SQL Server pour faire tourner sauv_bd ici (Linux/Mono) :
# un petit serveur TDS (le protocole de SQL Server) dont les bases sont des
# fichiers SQLite. Ce n'est PAS le vrai serveur : il ne sait que ce dont
# sauv_bd a besoin (connexion, SELECT/INSERT..., transactions, BACKUP DATABASE).
#
# Usage : python3 stubs/sqlserver/serveur_tds.py <port> <dossier>
#   - écoute sur 127.0.0.1:<port>, un thread par connexion ;
#   - <dossier>/<catalogue>.db est la base « Initial Catalog=<catalogue> » ;
#   - tout login SQL est accepté ; une base sans fichier -> erreur 4060 ;
#   - "BACKUP DATABASE [x] TO DISK = N'<chemin>' WITH INIT" copie x.db vers
#     <chemin> par l'API de sauvegarde de sqlite3 (x et <chemin> peuvent être
#     des paramètres @nom) ;
#   - tout autre lot SQL est exécuté par sqlite3, colonnes renvoyées en NVARCHAR ;
#   - une commande avec paramètres arrive en RPC sp_executesql (paramètres
#     NVARCHAR(n) seulement).
# Bibliothèque standard uniquement.

import os
import re
import socketserver
import sqlite3
import struct
import sys
import threading
import urllib.parse

# Types de paquets TDS
SQL_BATCH, RPC, ATTENTION, TRANS_MGR, LOGIN7, PRELOGIN, REPLY = 0x01, 0x03, 0x06, 0x0E, 0x10, 0x12, 0x04
# Bits d'état DONE
DONE_FINAL, DONE_ERROR, DONE_COUNT, DONE_ATTN = 0x0000, 0x0002, 0x0010, 0x0020

NOM_SERVEUR = "serveur_tds"
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # LCID 0x0409, sans casse ni accents, tri 52
RE_BACKUP = re.compile(r"^\s*BACKUP\s+DATABASE\s+(?:@(\w+)|\[?([^\]\s]+)\]?)\s+TO\s+DISK\s*=\s*(?:@(\w+)|N?'((?:[^']|'')*)')",
                       re.IGNORECASE | re.DOTALL)

_spid_suivant = [51]
_verrou_spid = threading.Lock()


# ---------- encodage des jetons TDS ----------

def b_varchar(texte):
    """Chaîne préfixée par sa longueur en caractères sur 1 octet (UTF-16LE)."""
    texte = texte[:255]
    return bytes([len(texte)]) + texte.encode("utf-16-le")


def us_varchar(texte):
    """Chaîne préfixée par sa longueur en caractères sur 2 octets (UTF-16LE)."""
    return struct.pack("<H", len(texte)) + texte.encode("utf-16-le")


def jeton_done(statut, nombre=0, jeton=0xFD):
    return struct.pack("<BHHQ", jeton, statut, 0, nombre)


def jeton_erreur(numero, message, classe=16, etat=1):
    corps = (struct.pack("<iBB", numero, etat, classe) + us_varchar(message)
             + b_varchar(NOM_SERVEUR) + b_varchar("") + struct.pack("<i", 1))
    return b"\xAA" + struct.pack("<H", len(corps)) + corps


def jeton_envchange(type_, nouveau, ancien):
    corps = bytes([type_]) + nouveau + ancien
    return b"\xE3" + struct.pack("<H", len(corps)) + corps


def jeton_loginack():
    corps = b"\x01" + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar("Microsoft SQL Server") + bytes([15, 0, 0x07, 0xD0])
    return b"\xAD" + struct.pack("<H", len(corps)) + corps


def jetons_resultat(noms, lignes):
    """COLMETADATA + ROW pour des colonnes toutes en NVARCHAR(4000)."""
    sortie = [b"\x81" + struct.pack("<H", len(noms))]
    for nom in noms:
        # type utilisateur, drapeaux (nullable), NVARCHAR, longueur max, collation, nom
        sortie.append(struct.pack("<IH", 0, 0x0001) + b"\xE7" + struct.pack("<H", 8000)
                      + COLLATION + b_varchar(nom or ""))
    for ligne in lignes:
        sortie.append(b"\xD1")
        for valeur in ligne:
            if valeur is None:
                sortie.append(b"\xFF\xFF")
                continue
            if isinstance(valeur, bytes):
                valeur = valeur.hex()
            octets = str(valeur)[:4000].encode("utf-16-le")  # limite de NVARCHAR(4000)
            sortie.append(struct.pack("<H", len(octets)) + octets)
    return b"".join(sortie)


def lire_parametre(corps, position):
    """Un paramètre RPC NVARCHAR (nom, état, TYPE_INFO, valeur) ; rend (nom, valeur, position suivante)."""
    longueur = corps[position]
    nom = corps[position + 1:position + 1 + 2 * longueur].decode("utf-16-le")
    position += 2 + 2 * longueur  # nom puis octet d'état
    if corps[position] != 0xE7 or corps[position + 1:position + 3] == b"\xFF\xFF":
        raise ValueError("Paramètre %s : seuls les NVARCHAR(n) sont gérés par la doublure" % nom)
    position += 1 + 2 + 5  # type, longueur max, collation
    taille = struct.unpack("<H", corps[position:position + 2])[0]
    if taille == 0xFFFF:  # NULL
        return nom, None, position + 2
    return nom, corps[position + 2:position + 2 + taille].decode("utf-16-le"), position + 2 + taille


# ---------- une connexion cliente ----------

class Connexion(socketserver.BaseRequestHandler):

    def setup(self):
        with _verrou_spid:
            self.spid = _spid_suivant[0]
            _spid_suivant[0] += 1
        self.taille_paquet = 4096
        self.base = None          # connexion sqlite3 de la base du login
        self.trans_id = 0

    def lire_exactement(self, n):
        donnees = b""
        while len(donnees) < n:
            morceau = self.request.recv(n - len(donnees))
            if not morceau:
                raise ConnectionError("connexion fermée par le client")
            donnees += morceau
        return donnees

    def lire_message(self):
        """Réassemble les paquets d'un message jusqu'au bit d'état 0x01 (fin)."""
        type_, statut_premier, corps = None, None, []
        while True:
            type_, statut, longueur = struct.unpack(">BBH", self.lire_exactement(4))
            self.lire_exactement(4)  # spid, numéro de paquet, fenêtre
            if statut_premier is None:
                statut_premier = statut
            corps.append(self.lire_exactement(longueur - 8))
            if statut & 0x01:
                return type_, statut_premier, b"".join(corps)

    def envoyer(self, donnees, type_=REPLY):
        """Découpe la réponse à la taille de paquet négociée."""
        utile = self.taille_paquet - 8
        morceaux = [donnees[i:i + utile] for i in range(0, len(donnees), utile)] or [b""]
        for numero, morceau in enumerate(morceaux):
            statut = 0x01 if numero == len(morceaux) - 1 else 0x00
            entete = struct.pack(">BBHHBB", type_, statut, len(morceau) + 8, self.spid, (numero + 1) % 256, 0)
            self.request.sendall(entete + morceau)

    def handle(self):
        try:
            while True:
                type_, statut, corps = self.lire_message()
                if type_ == PRELOGIN:
                    self.envoyer(self.reponse_prelogin())
                elif type_ == LOGIN7:
                    if not self.login(corps):
                        return
                elif type_ == SQL_BATCH:
                    self.reinitialiser_si_demande(statut)
                    entetes = struct.unpack("<I", corps[:4])[0]  # ALL_HEADERS
                    self.envoyer(self.executer(corps[entetes:].decode("utf-16-le", "replace")))
                elif type_ == RPC:
                    self.reinitialiser_si_demande(statut)
                    self.envoyer(self.rpc(corps))
                elif type_ == TRANS_MGR:
                    self.reinitialiser_si_demande(statut)
                    self.envoyer(self.transaction(corps))
                elif type_ == ATTENTION:
                    self.envoyer(jeton_done(DONE_ATTN))
                else:
                    self.envoyer(jeton_erreur(50000, "Type de paquet TDS 0x%02X non géré par la doublure" % type_)
                                 + jeton_done(DONE_ERROR))
        except (ConnectionError, OSError):
            pass
        finally:
            if self.base is not None:
                self.base.close()

    def reponse_prelogin(self):
        options = [(0x00, bytes([15, 0, 0x07, 0xD0, 0, 0])),   # VERSION
                   (0x01, b"\x02"),                           # ENCRYPTION : non gérée
                   (0x02, b"\x00"),                           # INSTOPT
                   (0x03, struct.pack(">I", self.spid)),      # THREADID
                   (0x04, b"\x00")]                           # MARS : non
        position = len(options) * 5 + 1
        table, valeurs = b"", b""
        for jeton, valeur in options:
            table += struct.pack(">BHH", jeton, position + len(valeurs), len(valeur))
            valeurs += valeur
        return table + b"\xFF" + valeurs

    def login(self, corps):
        taille = struct.unpack("<I", corps[8:12])[0]
        position, longueur = struct.unpack("<HH", corps[68:72])
        catalogue = corps[position:position + 2 * longueur].decode("utf-16-le")
        chemin = os.path.join(self.server.dossier, catalogue + ".db")
        if not catalogue or not os.path.isfile(chemin):
            message = 'Cannot open database "%s" requested by the login. The login failed.' % catalogue
            self.envoyer(jeton_erreur(4060, message, classe=11) + jeton_done(DONE_ERROR))
            return False
        self.base = sqlite3.connect(chemin, isolation_level=None)  # transactions gérées à la main
        # base, collation par défaut (que le client met sur ses paramètres chaînes), puis taille de paquet
        reponse = (jeton_envchange(1, b_varchar(catalogue), b_varchar("master"))
                   + jeton_envchange(7, b"\x05" + COLLATION, b"\x00") + jeton_loginack()
                   + jeton_envchange(4, b_varchar(str(taille)), b_varchar(str(self.taille_paquet)))
                   + jeton_done(DONE_FINAL))
        self.envoyer(reponse)
        if 512 <= taille <= 32767:
            self.taille_paquet = taille
        return True

    def reinitialiser_si_demande(self, statut):
        """Connexion reprise d'un pool (bit 0x08) : on repart sans transaction ouverte."""
        if statut & 0x08 and self.base.in_transaction:
            self.base.rollback()

    def transaction(self, corps):
        entetes = struct.unpack("<I", corps[:4])[0]
        demande = struct.unpack("<H", corps[entetes:entetes + 2])[0]
        try:
            if demande == 5:        # TM_BEGIN_XACT
                if not self.base.in_transaction:
                    self.base.execute("BEGIN")
                self.trans_id += 1
                return (jeton_envchange(8, b"\x08" + struct.pack("<Q", self.trans_id), b"\x00")
                        + jeton_done(DONE_FINAL))
            if demande in (7, 8):   # TM_COMMIT_XACT / TM_ROLLBACK_XACT
                if self.base.in_transaction:
                    self.base.execute("COMMIT" if demande == 7 else "ROLLBACK")
                return (jeton_envchange(9 if demande == 7 else 10, b"\x00", b"\x08" + struct.pack("<Q", self.trans_id))
                        + jeton_done(DONE_FINAL))
            return jeton_done(DONE_FINAL)  # autres demandes : simplement acquittées
        except sqlite3.Error as e:
            return jeton_erreur(50000, str(e)) + jeton_done(DONE_ERROR)

    def rpc(self, corps):
        """sp_executesql : @stmt, @params puis les valeurs nommées ; la réponse finit par RETURNSTATUS et DONEPROC."""
        position = struct.unpack("<I", corps[:4])[0]  # ALL_HEADERS
        longueur = struct.unpack("<H", corps[position:position + 2])[0]
        if longueur == 0xFFFF:  # procédure désignée par son numéro (10 : sp_executesql)
            procedure, position = struct.unpack("<H", corps[position + 2:position + 4])[0], position + 4
        else:
            procedure, position = corps[position + 2:position + 2 + 2 * longueur].decode("utf-16-le"), position + 2 + 2 * longueur
        position += 2  # options
        parametres = []
        try:
            while position < len(corps):
                nom, valeur, position = lire_parametre(corps, position)
                parametres.append((nom, valeur))
        except ValueError as e:
            return jeton_erreur(50000, str(e)) + jeton_done(DONE_ERROR, jeton=0xFE)
        if procedure not in (10, "sp_executesql") or not parametres:
            return jeton_erreur(2812, "Procédure %s non gérée par la doublure" % procedure) + jeton_done(DONE_ERROR, jeton=0xFE)
        reponse = self.executer(parametres[0][1], {nom.lstrip("@"): valeur for nom, valeur in parametres[2:]})
        return reponse[:-13] + b"\x79" + struct.pack("<i", 0) + b"\xFE" + reponse[-12:]  # DONE (13 octets) -> DONEPROC

    def executer(self, texte, valeurs=None):
        valeurs = valeurs or {}
        sauvegarde = RE_BACKUP.match(texte)
        if sauvegarde:
            catalogue = valeurs.get(sauvegarde.group(1)) if sauvegarde.group(1) else sauvegarde.group(2)
            destination = valeurs.get(sauvegarde.group(3)) if sauvegarde.group(3) else sauvegarde.group(4).replace("''", "'")
            return self.sauvegarder(catalogue or "", destination or "")
        try:
            try:
                curseur = self.base.execute(texte, valeurs)
            except sqlite3.ProgrammingError as e:
                if "one statement" not in str(e):
                    raise
                self.base.executescript(texte)  # lot de plusieurs instructions, sans résultat
                return jeton_done(DONE_FINAL)
            if curseur.description is None:
                if curseur.rowcount >= 0:
                    return jeton_done(DONE_COUNT, curseur.rowcount)
                return jeton_done(DONE_FINAL)
            lignes = curseur.fetchall()
            noms = [colonne[0] for colonne in curseur.description]
            return jetons_resultat(noms, lignes) + jeton_done(DONE_COUNT, len(lignes))
        except sqlite3.Error as e:
            numero = 208 if "no such table" in str(e) else 50000
            return jeton_erreur(numero, str(e)) + jeton_done(DONE_ERROR)

    def sauvegarder(self, catalogue, destination):
        """BACKUP DATABASE : copie <catalogue>.db vers destination (API backup de sqlite3)."""
        source_chemin = os.path.join(self.server.dossier, catalogue + ".db")
        source = cible = None
        try:
            if not os.path.isfile(source_chemin):
                raise sqlite3.OperationalError('Database "%s" does not exist.' % catalogue)
            # lecture seule, fichier existant ; la requête vérifie que c'est bien une base SQLite
            source = sqlite3.connect("file:%s?mode=ro" % urllib.parse.quote(source_chemin), uri=True)
            source.execute("SELECT count(*) FROM sqlite_master").fetchone()
            if os.path.exists(destination):  # WITH INIT : on écrase
                os.remove(destination)
            cible = sqlite3.connect(destination)
            source.backup(cible)
            return jeton_done(DONE_FINAL)
        except (sqlite3.Error, OSError) as e:
            if cible is not None:
                cible.close()
                cible = None
                try:
                    os.remove(destination)
                except OSError:
                    pass
            return jeton_erreur(3201 if isinstance(e, OSError) else 50000, str(e)) + jeton_done(DONE_ERROR)
        finally:
            for base in (source, cible):
                if base is not None:
                    base.close()


class Serveur(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    if len(sys.argv) != 3:
        sys.exit("usage : python3 serveur_tds.py <port> <dossier>")
    serveur = Serveur(("127.0.0.1", int(sys.argv[1])), Connexion)
    serveur.dossier = os.path.abspath(sys.argv[2])
    print("serveur_tds : 127.0.0.1:%s, bases dans %s" % (sys.argv[1], serveur.dossier), flush=True)
    try:
        serveur.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
