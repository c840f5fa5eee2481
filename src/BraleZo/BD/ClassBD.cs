using System;
using System.Configuration;
using System.Data.SqlClient;

namespace BraleZo.BD
{
    /// <summary>
    /// Accès à une base SQL Server : connexion construite à partir de la chaîne de connexion
    /// nommée dans App.config ({0} = serveur ou serveur\instance, {1} = catalogue).
    /// </summary>
    public class ClassBD
    {
        public static string MessageErreur = "";

        public SqlCommand Cmd { get; }
        public SqlTransaction Trans { get; set; }
        public SqlDataAdapter DataAdapter { get; } = new SqlDataAdapter();

        public ClassBD(string type, string catalogue, string serveur, string instance)
        {
            // No instance gives the server alone; "SRV" with "SQLEXPRESS" gives "SRV\SQLEXPRESS".
            string source = String.IsNullOrEmpty(instance) ? serveur : serveur + @"\" + instance;
            string chaine = String.Format(ConfigurationManager.ConnectionStrings[type].ConnectionString, source, catalogue);
            Cmd = new SqlCommand { Connection = new SqlConnection(chaine) };
        }

        /// <summary>
        /// BACKUP DATABASE du catalogue vers chemin + nom_fichier. En cas d'échec, le texte de l'erreur est dans MessageErreur.
        /// </summary>
        public static bool BackupBD_sauv_Bd(string serveur, string catalogue, string instance, string chemin, string nom_fichier)
        {
            // Cleared on each call so a success does not keep an earlier error; being static, it
            // holds only the last call's message.
            MessageErreur = "";
            ClassBD bd = new ClassBD("sql", catalogue, serveur, instance);
            try
            {
                bd.Cmd.Connection.Open();
                bd.Cmd.CommandTimeout = 0; // pas de limite : une sauvegarde peut être longue
                // Noms passés en paramètres : une quote ou un crochet dans le catalogue ou le chemin ne change pas la commande
                bd.Cmd.CommandText = "BACKUP DATABASE @catalogue TO DISK = @fichier WITH INIT";
                bd.Cmd.Parameters.AddWithValue("@catalogue", catalogue);
                // Plain concatenation: chemin must end with a separator, as "D:\Sauv\" +
                // "base.bak". SQL Server writes this path on its own machine, and INIT overwrites
                // backup sets already in the file.
                bd.Cmd.Parameters.AddWithValue("@fichier", chemin + nom_fichier);
                bd.Cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                MessageErreur = ex.Message;
                return false;
            }
            finally
            {
                bd.Cmd.Connection.Close();
            }
        }
    }
}
