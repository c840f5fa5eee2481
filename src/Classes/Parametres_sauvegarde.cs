using System;

namespace sauv_bd.Classes
{
    /// <summary>
    /// Contenu de configuration_sauvBd.xml : les paramètres de Form_param, sous les mêmes noms
    /// (XmlSerializer n'écrit pas les champs statiques). Les valeurs ci-dessous sont celles par défaut.
    /// </summary>
    public class Parametres_sauvegarde
    {
        public bool backup_ponctuel = false;
        public int backup_interval = 24;
        public bool break_period = false;
        public DateTime break_debut_periode = DateTime.Today.AddHours(22);
        public DateTime break_fin_periode = DateTime.Today.AddHours(6);
        public bool sauvegarde_bdd = false;
        public string bdd_serveur = "";
        public string bdd_instance = "";
        public string bdd_catalog_sec = "";
        public bool sauvegarde_dossier = false;
        public string chemin_dossier = "";
        public string dossier_nomSauv = "";
        public bool sauvegarde_ftp = false;
        public string serveurFTP = "";
        public string login = "";
        public string password = "";
        public string sousrep = "";
        public bool sauvegarde_local = false;
        public string path = "";
        public int backup_nbJourSuppr = 30;
        public bool debug_log_detail = false;
    }
}
