using BraleZo.Outils;
using sauv_bd.Classes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace sauv_bd.Tests
{
    /// <summary>
    /// L'assemblage de tests est un exe : AppDomain.ExecuteAssembly en fait l'assemblage d'entrée du domaine de test
    /// (version 1.0.0.0, comme sauv_bd.exe), que lisent le titre, la version envoyée et AutoUpdater.
    /// Lancé seul (comme "mise à jour" servie par les tests), il laisse une trace dans son dossier de travail.
    /// </summary>
    public static class Programme
    {
        public static void Main(string[] args)
        {
            // Only a run without arguments leaves the trace. The static constructor passes
            // "entree", so making this assembly the entry assembly writes nothing.
            if (args.Length == 0)
                File.WriteAllText("mise_a_jour_lancee.txt", Process.GetCurrentProcess().Id.ToString());
        }
    }

    /// <summary>
    /// Banc d'essai : un dossier de travail propre au test, les doublures de stubs/serveurs.sh
    /// (SAUVBD_DOSSIER), FormAcceuil créé et affiché comme le fait Program.Main, et les boîtes de dialogue
    /// auxquelles un minuteur du thread UI répond comme le ferait un utilisateur.
    /// </summary>
    public sealed class Banc : IDisposable
    {
        /// <summary>
        /// There is no fallback. If the variable is unset, Path.Combine in the static constructor
        /// throws and every test fails.
        /// </summary>
        public static readonly string Dossier = Environment.GetEnvironmentVariable("SAUVBD_DOSSIER");
        public static readonly string PortSql = Environment.GetEnvironmentVariable("PORT_SQL") ?? "14330";
        public static readonly string PortFtp = Environment.GetEnvironmentVariable("PORT_FTP") ?? "2121";
        public const string Temp = @"C:\gc\Temp\", Archives = @"C:\gc\archives\";
        public const string Catalogue = "test_gestion", Images = "test_donnees_images", Maj = "www.backup-maj.example";

        public readonly string Travail, Sousrep;
        public FormAcceuil Form;
        public readonly List<string> Dialogues = new List<string>();
        private readonly Queue<Action<Form>> reponses = new Queue<Action<Form>>();
        private readonly HashSet<Form> vus = new HashSet<Form>();
        private readonly System.Windows.Forms.Timer minuteur = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly SynchronizationContext contexte_xunit;

        static Banc()
        {
            // This must run before anything reads the entry assembly. Under the test host it is
            // null, and executing this assembly makes it the entry assembly for the title, the
            // version and AutoUpdater.
            if (Assembly.GetEntryAssembly() == null)
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(Banc).Assembly.Location, new[] { "entree" });
            // Les deux catalogues des tests : l'un avec la table societe, l'autre sans
            Python("import sqlite3,sys\n" +
                   "b=sqlite3.connect(sys.argv[1]+'/" + Catalogue + ".db')\n" +
                   "b.executescript('DROP TABLE IF EXISTS societe; CREATE TABLE societe (soc_id INTEGER, soc_nom_courant TEXT, soc_raison_sociale TEXT);" +
                   "INSERT INTO societe VALUES (7, \"Test Soc\", \"Societe de test\");')\n" +
                   "b.commit()\n" +
                   "i=sqlite3.connect(sys.argv[1]+'/" + Images + ".db')\n" +
                   "i.executescript('CREATE TABLE IF NOT EXISTS images (id INTEGER)')\n", Path.Combine(Dossier, "bases"));
            // La vérification de connexion à Internet (IsConnectedToInternet)
            Directory.CreateDirectory(Path.Combine(Dossier, "web", "www.google.com"));
            File.WriteAllText(Path.Combine(Dossier, "web", "www.google.com", "index.html"), "<html></html>");
        }

        public Banc()
        {
            Travail = Path.Combine(Path.GetTempPath(), "sauv_bd_test_" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(Travail);
            // Relative file names (configuration, log, test files) resolve inside Travail from
            // here on.
            Directory.SetCurrentDirectory(Travail);
            // Worked example: Travail's file name is "sauv_bd_test_" (13 characters) plus 8 hex
            // digits, so "sauv_bd_test_1a2b3c4d" gives Sousrep "t1a2b3c4d", a per-test FTP
            // subfolder.
            Sousrep = "t" + Path.GetFileName(Travail).Substring(13);
            // Valeurs par défaut des paramètres, comme au lancement du programme
            typeof(Form_param).TypeInitializer.Invoke(null, null);
            if (Directory.Exists(Archives))
                Directory.Delete(Archives, true);
            // Comme sous Application.Run : les suites (BackgroundWorker d'AutoUpdater) reviennent sur le thread UI
            contexte_xunit = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            minuteur.Tick += Repondre_dialogues;
            // A Windows Forms timer only ticks while messages are pumped, so dialogs are answered
            // only inside Pomper or a modal loop.
            minuteur.Start();
        }

        public static void Python(string script, params string[] args)
        {
            // With "-", python3 reads the script from standard input. The arguments are joined
            // with spaces and not quoted, so none may contain a space.
            var p = Process.Start(new ProcessStartInfo("python3") { UseShellExecute = false, RedirectStandardInput = true, Arguments = "- " + string.Join(" ", args) });
            p.StandardInput.Write(script);
            p.StandardInput.Close();
            p.WaitForExit();
        }

        public string Ftp(string chemin = "") => Path.Combine(Dossier, "ftp", "files", Sousrep, chemin);

        /// <summary>Dossier du serveur FTP créé par FTP : l'utilisateur FTP peut y supprimer.</summary>
        public string Creer_dossier_ftp(string chemin = "")
        {
            var ftp = new FTP.Ftp("ftp://127.0.0.1:" + PortFtp, "sauvbd", "sauvbd");
            ftp.CreateDirectory("files/" + Sousrep);
            if (chemin != "")
                ftp.CreateDirectory("files/" + Sousrep + "/" + chemin);
            return Ftp(chemin);
        }

        private static string Comptes_rendus => Path.Combine(Dossier, "web", "DonneesClientSauvegarde.txt");

        /// <summary>Nombre de comptes rendus reçus par la doublure de l'API.</summary>
        public static int Nombre_comptes_rendus() => File.Exists(Comptes_rendus) ? File.ReadAllLines(Comptes_rendus).Length : 0;

        /// <summary>Le compte rendu reçu après les avant premiers, attendu au plus 10 s.</summary>
        public static string Compte_rendu_suivant(int avant)
        {
            Pomper(() => Nombre_comptes_rendus() > avant);
            // This index is zero-based: it is the first line after the "avant" existing ones.
            return File.ReadAllLines(Comptes_rendus)[avant];
        }

        public static string Base(string catalogue) => Path.Combine(Dossier, "bases", catalogue + ".db");

        /// <summary>Contenu d'un fichier .gz.cr : décrypté (Securite) puis décompressé.</summary>
        public static byte[] Dechiffrer(string fichier_cr)
        {
            string gz = Guid.NewGuid() + ".gz";
            Assert.True(Securite.F_DecryptFile(fichier_cr, gz));
            using (var flux = new GZipStream(File.OpenRead(gz), CompressionMode.Decompress))
            using (var memoire = new MemoryStream())
            {
                flux.CopyTo(memoire);
                return memoire.ToArray();
            }
        }

        /// <summary>SauvBD.xml servi par la doublure d'Internet ; la mise à jour est une copie de cet exe, qui laisse une trace.</summary>
        public static string Servir_mise_a_jour(string version)
        {
            string dossier = Path.Combine(Dossier, "web", Maj, "AutoUpdate");
            Directory.CreateDirectory(dossier);
            File.WriteAllText(Path.Combine(dossier, "SauvBD.xml"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<item>\n  <version>" + version + "</version>\n" +
                "  <url>https://" + Maj + "/AutoUpdate/SauvBD_maj.exe</url>\n" +
                "  <changelog>https://" + Maj + "/AutoUpdate/changelog.txt</changelog>\n  <mandatory>false</mandatory>\n</item>\n");
            File.WriteAllLines(Path.Combine(dossier, "changelog.txt"), new[] { "Version " + version, "- sauvegarde plus rapide" });
            // The served update is a copy of this exe, which writes its trace when run with no
            // arguments.
            File.Copy(typeof(Banc).Assembly.Location, Path.Combine(dossier, "SauvBD_maj.exe"), true);
            // The download target is removed first, so a test can tell from its absence that
            // nothing was downloaded.
            string telecharge = Path.Combine(Path.GetTempPath(), "SauvBD_maj.exe");
            File.Delete(telecharge);
            return telecharge;
        }

        /// <summary>configuration_sauvBd.xml et Liste_catalogue_sauvBd.xml du dossier de travail.</summary>
        public void Parametrer(Action<Parametres_sauvegarde> modifier, params string[] catalogues)
        {
            var p = new Parametres_sauvegarde
            {
                bdd_serveur = "127.0.0.1," + PortSql, serveurFTP = "127.0.0.1:" + PortFtp, login = "sauvbd", password = "sauvbd",
                sousrep = Sousrep, path = Path.Combine(Travail, "copies") + "/"
            };
            modifier(p);
            XML_Utils.SerializeObject(p, FormAcceuil.file_conf);
            XML_Utils.SerializeObject(catalogues.Select(nom => new Catalogue { Nom = nom }).ToList(), FormAcceuil.file_Liste_catalogue);
        }

        /// <summary>FormAcceuil créé et affiché comme par Application.Run dans Program.Main.</summary>
        public FormAcceuil Demarrer(Action<FormAcceuil> avant_affichage = null)
        {
            Form = new FormAcceuil();
            // This runs before Show, so before the form's Load handlers.
            avant_affichage?.Invoke(Form);
            Form.Show();
            // Startup counts as finished once the form has minimized itself. Otherwise a
            // TimeoutException is thrown after 10 s.
            Pomper(() => Form.WindowState == FormWindowState.Minimized);
            return Form;
        }

        /// <summary>Traite les messages du thread UI jusqu'à la condition, au plus secondes.</summary>
        public static void Pomper(Func<bool> condition, int secondes = 10)
        {
            DateTime fin = DateTime.Now.AddSeconds(secondes);
            // A condition that is already true returns without pumping.
            while (!condition())
            {
                if (DateTime.Now > fin)
                    throw new TimeoutException("Condition non remplie après " + secondes + " s");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Lance une sauvegarde (bouton "Sauvegarde") et attend la fin de son dernier compte rendu.</summary>
        public void Sauvegarder(int secondes = 60)
        {
            Cliquer("sauv_button1");
            // The wait needs both the flag cleared and the Stop button hidden.
            Pomper(() => !Prive<bool>(Form, "sauvegarde_en_cours") && !Prive<Button>(Form, "Stop_button").Visible, secondes);
            // One more second of pumping lets the last report arrive.
            Attendre(1);
        }

        public static void Attendre(int secondes)
        {
            try { Pomper(() => false, secondes); } catch (TimeoutException) { }
        }

        public List<string> Lignes_grille() =>
            Prive<DataGridView>(Form, "dataGridView1").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value + " " + r.Cells[2].Value).ToList();

        /// <summary>Réponses aux prochaines boîtes de dialogue, dans l'ordre où elles s'ouvrent.</summary>
        public void Repondre(params Action<Form>[] actions)
        {
            foreach (var action in actions)
                reponses.Enqueue(action);
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it.
        /// </summary>
        public static Action<Form> Bouton(DialogResult resultat) => f => f.DialogResult = resultat;

        private static readonly Action<Form> Fermer = f =>
        {
            // Annuler is preferred to OK. A form with neither button is closed with
            // DialogResult.Cancel.
            if ((f.CancelButton ?? f.AcceptButton) is IButtonControl bouton)
                bouton.PerformClick();
            else
                f.DialogResult = DialogResult.Cancel;
        };

        public static Action<Form> Mot_de_passe(string mdp) => f =>
        {
            Prive<TextBox>(f, "textBox_mdp").Text = mdp;
            Prive<Button>(f, "button_ok").PerformClick();
        };

        private void Repondre_dialogues(object sender, EventArgs e)
        {
            // The list is a snapshot because answers close forms while OpenForms is enumerated.
            // "vus" keeps a dialog from being answered on every tick.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !vus.Contains(f)).ToList())
            {
                vus.Add(f);
                // MessageBox de Mono : son texte est dans le champ msgbox_text
                var texte = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f);
                Dialogues.Add(f.GetType().Name + ": " + (texte ?? f.Text));
                // Une boîte inattendue est fermée par son bouton Annuler (ou OK) : le test échoue au lieu de rester bloqué
                var action = reponses.Count > 0 ? reponses.Dequeue() : Fermer;
                // Par un minuteur à part (BeginInvoke attendrait si la boîte vient elle-même d'un message asynchrone)
                var declencheur = new System.Windows.Forms.Timer { Interval = 1 };
                // The one-shot timer is disposed on its first tick, so the action runs only once.
                declencheur.Tick += (s, ev) => { declencheur.Dispose(); action(f); };
                declencheur.Start();
            }
        }

        public static T Prive<T>(object objet, string nom) =>
            (T)objet.GetType().GetField(nom, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).GetValue(objet);

        public static void Modifier(object objet, string nom, object valeur) =>
            objet.GetType().GetField(nom, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(objet, valeur);

        public static object Appeler(object objet, string methode, params object[] args) =>
            objet.GetType().GetMethod(methode, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(objet, args);

        public void Cliquer(string bouton) => Prive<Button>(Form, bouton).PerformClick();

        public void Dispose()
        {
            // The timer is stopped first so no dialog is answered while forms are disposed.
            minuteur.Dispose();
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                f.Dispose();
            Log_BraleZo.Instance?.Dispose();
            // Événement statique : un seul FormAcceuil par processus dans le programme, un par test ici
            typeof(AutoUpdaterDotNET.AutoUpdater).GetField("CheckForUpdateEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // Pas de mise à jour servie en dehors des tests qui la posent
            if (Directory.Exists(Path.Combine(Dossier, "web", Maj)))
                Directory.Delete(Path.Combine(Dossier, "web", Maj), true);
            // This restores the context captured in the constructor.
            SynchronizationContext.SetSynchronizationContext(contexte_xunit);
            // The current directory is moved out of Travail first, so Travail is not the directory
            // in use when it is deleted.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(Travail, true);
        }
    }
}
