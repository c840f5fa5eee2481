/*
 * Appends timestamped lines to journal_log_sauvegardes.txt in the working folder through one
 * StreamWriter, held by the instance created last, which the constructor also stores in Instance.
 * Every member locks the same static object, so lines written from several threads do not
 * interleave, and the same thread may take that lock again. SuppressionLignesObsoletes closes the
 * writer through Instance before it rewrites the file. The next Log call then reopens the file in
 * append mode through InitializeStreamWriter, so callers never reopen it themselves.
 */
using sauv_bd;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BraleZo.Outils
{
    /// <summary>
    /// Journal du programme (journal_log_sauvegardes.txt) : une ligne datée par événement.
    /// Le fichier est partagé en lecture/écriture pour pouvoir être lu et envoyé pendant qu'il est ouvert.
    /// </summary>
    public class Log_BraleZo : IDisposable
    {
        /// <summary>
        /// Relative path, resolved against the current working folder when the stream is opened.
        /// </summary>
        public static string logFilePath = "journal_log_sauvegardes.txt";
        public static Log_BraleZo Instance { get; private set; }

        private const string format_date = "dd/MM/yyyy HH:mm:ss";
        private const int nb_jours_conservation = 30;
        private static readonly object verrou = new object();
        private StreamWriter writer;

        public Log_BraleZo()
        {
            Instance = this;
            InitializeStreamWriter();
        }

        public void InitializeStreamWriter()
        {
            lock (verrou)
            {
                if (writer == null)
                {
                    // Append mode keeps the earlier lines, and FileShare.ReadWrite lets other code
                    // open and read the file while this writer holds it.
                    writer = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                }
            }
        }

        public void Log(string message)
        {
            lock (verrou)
            {
                // Reopens the writer if Dispose or SuppressionLignesObsoletes closed it. The
                // nested lock on verrou is allowed because Monitor locks are reentrant.
                InitializeStreamWriter();
                writer.WriteLine(DateTime.Now.ToString(format_date, CultureInfo.InvariantCulture) + " " + message);
                // Flushing after every line means each message is complete on disk as soon as Log
                // returns.
                writer.Flush();
            }
        }

        public void Log_new_rubrique()
        {
            Log(new string('-', 60));
        }

        public void Log_new_tentative()
        {
            Log(new string('=', 60));
        }

        public void Log_parametrage()
        {
            Log("[Paramètres] Sauvegarde ponctuelle : " + Form_param.backup_ponctuel);
            Log("[Paramètres] Intervalle (heures) : " + Form_param.backup_interval);
            Log("[Paramètres] Période de temps mort : " + Form_param.break_period + " de " + Form_param.break_debut_periode.ToString("HH:mm") + " à " + Form_param.break_fin_periode.ToString("HH:mm"));
            Log("[Paramètres] Sauvegarde base de données : " + Form_param.sauvegarde_bdd);
            Log("[Paramètres] Serveur : " + Form_param.bdd_serveur + " Instance : " + Form_param.bdd_instance + " Catalogue secondaire : " + Form_param.bdd_catalog_sec);
            Log("[Paramètres] Sauvegarde dossier : " + Form_param.sauvegarde_dossier + " " + Form_param.chemin_dossier + " (" + Form_param.dossier_nomSauv + ")");
            Log("[Paramètres] Sauvegarde FTP : " + Form_param.sauvegarde_ftp + " Serveur : " + Form_param.serveurFTP + " Login : " + Form_param.login + " Sous-répertoire : " + Form_param.sousrep);
            Log("[Paramètres] Sauvegarde locale : " + Form_param.sauvegarde_local + " " + Form_param.path);
            Log("[Paramètres] Suppression après (jours) : " + Form_param.backup_nbJourSuppr);
            Log("[Paramètres] Journal détaillé : " + Form_param.debug_log_detail);
        }

        /// <summary>
        /// Réécrit le journal sans les lignes datées de plus de nb_jours_conservation jours ; les lignes non datées restent.
        /// </summary>
        public static void SuppressionLignesObsoletes()
        {
            lock (verrou)
            {
                if (!File.Exists(logFilePath))
                {
                    return;
                }
                // The open writer holds write access, which would clash with File.WriteAllLines
                // below. Disposing it sets writer to null, so the next Log reopens the file.
                Instance?.Dispose();

                DateTime limite = DateTime.Now.AddDays(-nb_jours_conservation);
                // Keeps three kinds of line: those shorter than the 19-character date prefix,
                // those whose prefix does not parse, and those dated on or after limite. With 30
                // days, a line stamped 31 days ago is dropped and one stamped 29 days ago stays.
                var lignes = File.ReadAllLines(logFilePath).Where(ligne =>
                    ligne.Length < format_date.Length ||
                    !DateTime.TryParseExact(ligne.Substring(0, format_date.Length), format_date, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ||
                    date >= limite).ToList();
                File.WriteAllLines(logFilePath, lignes);
            }
        }

        public void Dispose()
        {
            lock (verrou)
            {
                writer?.Dispose();
                writer = null;
            }
        }
    }
}
