using System;

namespace sauv_bd.Classes
{
    /// <summary>
    /// Compte rendu d'une sauvegarde envoyé à l'API (JSON).
    /// </summary>
    public class Donnees_cli_sauvegarde
    {
        public short Dcs_soc_id { get; set; }
        public DateTime Dcs_date { get; set; }
        public string Dcs_ok { get; set; }
        public string Dcs_erreur { get; set; }
        public string Dcs_soc_nom { get; set; }
        public string Dcs_soc_raison { get; set; }
        public short Dcs_version { get; set; }
    }
}
