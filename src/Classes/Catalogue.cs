namespace sauv_bd.Classes
{
    /// <summary>
    /// Un catalogue (base de données) à sauvegarder : élément de Liste_catalogue_sauvBd.xml.
    /// </summary>
    public class Catalogue
    {
        public string Nom { get; set; }
    }
}
