using System;
using System.IO;

namespace BraleZo.RecupErreur
{
    /// <summary>
    /// Enregistre les erreurs inattendues dans erreurs_sauvegarde.txt (dossier de travail).
    /// Appelée depuis des threads d'arrière-plan : aucune boîte de dialogue, aucune exception.
    /// </summary>
    public static class ClassErreur
    {
        private const string fichier_erreurs = "erreurs_sauvegarde.txt";
        private static readonly object verrou = new object();

        public static void Erreur(string message, string titre)
        {
            try
            {
                lock (verrou)
                {
                    File.AppendAllText(fichier_erreurs, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " [" + titre + "] " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
