/*
 * Runs each user-visible task of the program end to end, starting FormAcceuil through Banc the way
 * Program.Main does. Each test sets parameters and files, starts the form, then triggers the task
 * by a button click, a menu item, a private handler or a timer. It then checks the grid lines, the
 * dialogs recorded by Banc, the files written locally or in the FTP folder, and the log. Dialogs
 * are answered by handlers queued in advance with banc.Repondre, one per dialog in the order they
 * open; Banc.Pomper runs the UI loop until a condition holds, so background work can finish.
 */
using BraleZo.Outils;
using sauv_bd.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace sauv_bd.Tests
{
    /// <summary>Un test par tâche du programme, par FormAcceuil comme Program.Main l'assemble.</summary>
    public class TestsTaches
    {
        [Fact]
        public void Demarrage()
        {
            using (var banc = new Banc())
            {
                // The value written to the settings must be the one present in Form_param after
                // startup.
                banc.Parametrer(p => p.sousrep = "lu_au_demarrage");
                // Writes the scheduled task definition before the form starts.
                TaskSchedulerHelper.PlanifierTache();
                var form = banc.Demarrer();

                Assert.Equal("SAUVEGARDE AUTO V.1.0.0.0", form.Text);
                Assert.StartsWith("Prochaine sauvegarde le: " + DateTime.Now.ToString("dd/MM/yyyy"), Banc.Prive<Label>(form, "label_info_prochaine_sauvegarde").Text);
                Assert.Equal("lu_au_demarrage", Form_param.sousrep);
                Assert.True(Directory.Exists(Banc.Temp));
                // The scheduled task XML is expected to start at 08:00 and to ignore a new
                // instance while one is running (IgnoreNew).
                string tache = File.ReadAllText(Path.Combine("taches_planifiees", "SauvBD.xml"));
                Assert.Contains("T08:00:00", tache);
                Assert.Contains("IgnoreNew", tache);
                // The log is disposed before its file is read, and the start banner must be there.
                Log_BraleZo.Instance.Dispose();
                Assert.Contains("*****************START**********************", File.ReadAllText(Log_BraleZo.logFilePath));

                // Réduite dans la zone de notification ; un clic sur l'icône la rétablit
                var icone = Banc.Prive<NotifyIcon>(form, "notifyIcon1");
                // After startup the form is minimized to the tray, so the icon is visible.
                Assert.True(icone.Visible);
                icone.Visible = false;
                // The icon is hidden first, so the wait below shows the icon coming back after the
                // form is minimized again.
                Banc.Appeler(form, "NotifyIcon1_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Banc.Pomper(() => form.WindowState == FormWindowState.Normal);
                form.WindowState = FormWindowState.Minimized;
                Banc.Pomper(() => icone.Visible);
            }
        }

        [Fact]
        public void Sauvegarde_base()
        {
            using (var banc = new Banc())
            {
                // Une quote dans le nom du catalogue (et donc du fichier) ne casse pas le BACKUP DATABASE
                File.Copy(Banc.Base(Banc.Catalogue), Banc.Base("test_l'atelier"), true);
                // Backs up three catalogues to FTP and local at once; the third has a quote in its
                // name and file name.
                banc.Parametrer(p => { p.sauvegarde_bdd = true; p.sauvegarde_ftp = true; p.sauvegarde_local = true; }, Banc.Catalogue, Banc.Images, "test_l'atelier");
                banc.Demarrer();
                banc.Sauvegarder();

                foreach (string catalogue in new[] { Banc.Catalogue, Banc.Images, "test_l'atelier" })
                {
                    // Each catalogue gets both an upload line and a local copy line; the double
                    // space in "Upload  réussie" is part of the expected text.
                    Assert.Contains("OK Base de donnée " + catalogue + " Upload  réussie ", banc.Lignes_grille());
                    Assert.Contains("OK Base de donnée " + catalogue + " copie locale réussi ", banc.Lignes_grille());
                }
                // Backup names follow sauv_<soc_id>_<soc
                // name>_<catalogue>_<dd_MM_yyyy>_*.bak.gz.cr, and 7 / Test_Soc come from the test
                // company.
                Assert.Single(Directory.GetFiles(banc.Ftp(), "sauv_7_Test_Soc_test_donnees_images_*.bak.gz.cr"));
                string nom = "sauv_7_Test_Soc_test_gestion_" + DateTime.Now.ToString("dd_MM_yyyy") + "_*.bak.gz.cr";
                string distant = Directory.GetFiles(banc.Ftp(), nom).Single();
                string local = Directory.GetFiles(Path.Combine(banc.Travail, "copies"), nom).Single();
                // Le .bak est la base, à l'en-tête près (compteur de modifications)
                byte[] base_sqlite = File.ReadAllBytes(Banc.Base(Banc.Catalogue)), bak = Banc.Dechiffrer(distant);
                // An SQLite header is 100 bytes long, so the rest of the file must be
                // byte-for-byte identical.
                Assert.Equal(base_sqlite.Skip(100), bak.Skip(100));
                // The first 16 bytes, the SQLite format string, match too; only header bytes 16–99
                // may differ.
                Assert.Equal(base_sqlite.Take(16), bak.Take(16));
                // The FTP copy and the local copy are the same encrypted file.
                Assert.Equal(File.ReadAllBytes(distant), File.ReadAllBytes(local));
            }
        }

        [Fact]
        public void Sauvegarde_sans_moyen_parametre()
        {
            using (var banc = new Banc())
            {
                banc.Demarrer();
                banc.Repondre(Banc.Bouton(DialogResult.OK));
                // No way of backing up is enabled, so the click only shows a message, answered OK.
                banc.Cliquer("sauv_button1");

                Assert.StartsWith("MessageBoxForm: Aucun moyen de sauvegarde n'a été paramétrée.", banc.Dialogues.Single());
                // The in-progress flag is cleared again, so a later backup is not blocked.
                Assert.False(Banc.Prive<bool>(banc.Form, "sauvegarde_en_cours"));
            }
        }

        [Fact]
        public void Sauvegarde_dossier()
        {
            using (var banc = new Banc())
            {
                string dossier = Path.Combine(banc.Travail, "documents");
                Directory.CreateDirectory(Path.Combine(dossier, "sous"));
                File.WriteAllText(Path.Combine(dossier, "sous", "facture.txt"), "contenu du dossier sauvegardé");
                // dossier_nomSauv gives the name used in the grid line and in the sauv_docs_ file
                // name.
                banc.Parametrer(p => { p.sauvegarde_local = true; p.sauvegarde_dossier = true; p.chemin_dossier = dossier; p.dossier_nomSauv = "docs"; });
                banc.Demarrer();
                banc.Sauvegarder();

                Assert.Contains("OK Dossier docs copie locale réussi ", banc.Lignes_grille());
                string copie = Directory.GetFiles(Path.Combine(banc.Travail, "copies"), "sauv_docs_*.gz.cr").Single();
                // The recovered bytes are read as text to find the relative entry path, with a
                // forward slash, and the file content.
                string tar = Encoding.UTF8.GetString(Banc.Dechiffrer(copie));
                Assert.Contains("sous/facture.txt", tar);
                Assert.Contains("contenu du dossier sauvegardé", tar);

                // Dossier disparu : une ligne d'échec, et la suite de la sauvegarde a lieu
                Form_param.chemin_dossier = Path.Combine(banc.Travail, "absent");
                // The folder no longer exists, so the folder step fails while the run carries on.
                banc.Sauvegarder();
                Assert.Contains("Echec Echec de la compression des données", banc.Lignes_grille());
                // Both runs reach their end, the failed one included, which shows one failed step
                // does not abort the backup.
                Assert.Equal(2, File.ReadAllLines(Log_BraleZo.logFilePath).Count(l => l.Contains("[Sauvegarde] Sauvegarde complète terminée")));
            }
        }

        [Fact]
        public void Replication_archives()
        {
            using (var banc = new Banc())
            {
                Directory.CreateDirectory(Banc.Archives + @"2024\");
                File.WriteAllText(Banc.Archives + "caisse.zip", "archive zip");
                File.WriteAllText(Banc.Archives + @"2024\" + "janvier.rar", "archive rar");
                // notes.txt is there to show that non-archive files are not replicated.
                File.WriteAllText(Banc.Archives + "notes.txt", "pas une archive");
                banc.Parametrer(p => p.sauvegarde_ftp = true);
                banc.Demarrer();
                banc.Sauvegarder();

                Assert.Contains("OK Dossier /archives à jour sur le cloud", banc.Lignes_grille());
                string cloud = banc.Ftp("Archives");
                // Only archives are sent, each with .cr appended; the rar from the subfolder is
                // not at the root.
                Assert.Equal(new[] { "caisse.zip.cr" }, Directory.GetFiles(cloud).Select(Path.GetFileName));
                // The subfolder tree is recreated on the server, and the content is recovered
                // intact.
                Assert.Equal("archive rar", DechiffrerTexte(Path.Combine(cloud, "2024", "janvier.rar.cr")));
            }
        }

        /// <summary>
        /// Decrypts into a sibling file with ".clair" appended, asserts that it worked, and returns
        /// its text.
        /// </summary>
        private static string DechiffrerTexte(string fichier_cr)
        {
            string clair = fichier_cr + ".clair";
            Assert.True(Securite.F_DecryptFile(fichier_cr, clair));
            return File.ReadAllText(clair);
        }

        [Fact]
        public void Envoi_journal()
        {
            using (var banc = new Banc())
            {
                // One line dated in 2020, far past the age limit, and one undated line.
                File.WriteAllLines(Log_BraleZo.logFilePath, new[] { "01/01/2020 10:00:00 ligne ancienne", "ligne sans date" });
                banc.Parametrer(p => p.sauvegarde_ftp = true);
                banc.Demarrer();
                banc.Sauvegarder();

                Assert.Contains("OK Journal des logs à jour sur le cloud", banc.Lignes_grille());
                // The log is uploaded under its own file name in the FTP folder.
                string journal = File.ReadAllText(banc.Ftp(Log_BraleZo.logFilePath));
                Assert.Contains("[Sauvegarde] Sauvegarde complète terminée", journal);
                Assert.Contains("ligne sans date", journal);
                // Obsolete lines are removed before the upload; undated lines are kept.
                Assert.DoesNotContain("ligne ancienne", journal);
            }
        }

        [Fact]
        public void Compte_rendu_API()
        {
            using (var banc = new Banc())
            {
                // donnees_images (sans compte rendu quand il réussit), puis un catalogue avec sa propre société
                Banc.Python("import sqlite3,sys\n" +
                            "sqlite3.connect(sys.argv[1]+'/donnees_images.db').executescript('CREATE TABLE IF NOT EXISTS images (id INTEGER)')\n" +
                            "b=sqlite3.connect(sys.argv[1]+'/test_autre.db')\n" +
                            "b.executescript('DROP TABLE IF EXISTS societe; CREATE TABLE societe (soc_id INTEGER, soc_nom_courant TEXT, soc_raison_sociale TEXT);" +
                            "INSERT INTO societe VALUES (8, \"Autre Soc\", \"Autre societe\");')\n", Path.Combine(Banc.Dossier, "bases"));
                // Counts the reports before the run, so exactly the new ones can be read.
                int avant = Banc.Nombre_comptes_rendus();
                banc.Parametrer(p => p.sauvegarde_ftp = true, Banc.Catalogue, "donnees_images", "test_autre");
                banc.Demarrer();
                banc.Sauvegarder();

                // Reports are read in order: the first for the default catalogue, the second for
                // test_autre.
                string json = Banc.Compte_rendu_suivant(avant), autre = Banc.Compte_rendu_suivant(avant + 1);
                // Exactly two reports: donnees_images sends none when it succeeds.
                Assert.Equal(avant + 2, Banc.Nombre_comptes_rendus());
                Assert.Contains("\"Dcs_soc_id\":7,", json);
                // A success is sent as Dcs_ok "O" with an empty error, with the company name and
                // legal name read from the catalogue's societe table.
                Assert.Contains("\"Dcs_ok\":\"O\",\"Dcs_erreur\":\"\",\"Dcs_soc_nom\":\"Test Soc\",\"Dcs_soc_raison\":\"Societe de test\",\"Dcs_version\":0", json);
                Assert.Contains("\"Dcs_soc_id\":8,", autre);
                Assert.Contains("\"Dcs_ok\":\"O\",\"Dcs_erreur\":\"\",\"Dcs_soc_nom\":\"Autre Soc\"", autre);
                // A run with no errors opens no dialog.
                Assert.Empty(banc.Dialogues);
            }
        }

        [Fact]
        public void Sauvegarde_programmee()
        {
            using (var banc = new Banc())
            {
                string dossier = Path.Combine(banc.Travail, "documents");
                Directory.CreateDirectory(dossier);
                banc.Parametrer(p => { p.sauvegarde_local = true; p.sauvegarde_dossier = true; p.chemin_dossier = dossier; p.dossier_nomSauv = "docs"; p.backup_interval = 5; });
                // Premier déclenchement après 1 s au lieu de 30 s
                var form = banc.Demarrer(f => Banc.Modifier(f, "delai_premier_sauv", 1000));
                // No click: the backup is started only by the timer, and the wait ends when its
                // grid line appears.
                Banc.Pomper(() => banc.Lignes_grille().Contains("OK Dossier docs copie locale réussi "));

                // After the first run the interval becomes the 5 h setting: 5 × 3600 × 1000 =
                // 18,000,000 ms.
                Assert.Equal(5 * 3600 * 1000, Banc.Prive<System.Windows.Forms.Timer>(form, "timer1").Interval);
                // The next-run label shows now + 5 h down to the hour.
                Assert.Contains("Prochaine sauvegarde le: " + DateTime.Now.AddHours(5).ToString("dd/MM/yyyy HH"), Banc.Prive<Label>(form, "label_info_prochaine_sauvegarde").Text);
            }
        }

        [Fact]
        public void Annulation()
        {
            using (var banc = new Banc())
            {
                banc.Parametrer(p => { p.sauvegarde_bdd = true; p.sauvegarde_ftp = true; p.sauvegarde_local = true; }, Banc.Catalogue);
                var form = banc.Demarrer();
                // Le fil de la sauvegarde attend à sa première ligne de journal, comme pendant un long BACKUP
                object journal = typeof(Log_BraleZo).GetField("verrou", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                // Holding the log's private static lock makes the backup thread block on its first
                // log write, so it is still running when Stop is clicked.
                Monitor.Enter(journal);
                try
                {
                    banc.Cliquer("sauv_button1");
                    // Leaves the thread time to start and reach the lock.
                    Thread.Sleep(500);
                    // Yes answers the cancel confirmation opened by Stop_button.
                    banc.Repondre(Banc.Bouton(DialogResult.Yes));
                    banc.Cliquer("Stop_button");
                }
                finally
                {
                    // Released in finally so the blocked thread can move on and see the cancel.
                    Monitor.Exit(journal);
                }
                // Waits until the thread has ended and the Stop button is hidden again.
                Banc.Pomper(() => !Banc.Prive<Thread>(form, "_backgroundThread").IsAlive && !Banc.Prive<Button>(form, "Stop_button").Visible);
                Banc.Attendre(2);

                Assert.Equal("MessageBoxForm: Etes vous sûr de vouloir annuler les opérations de sauvegardes ? ", banc.Dialogues.Single());
                Assert.False(Banc.Prive<bool>(form, "sauvegarde_en_cours"));
                // Cancelled before any step ran, so neither the FTP folder nor the local copies
                // folder was created.
                Assert.False(Directory.Exists(banc.Ftp()));
                Assert.False(Directory.Exists(Path.Combine(banc.Travail, "copies")));
            }
        }

        [Fact]
        public void Journal()
        {
            using (var banc = new Banc())
            {
                // Le programme associé du bureau (xdg-open) : ici il note le fichier qu'on lui donne
                string bin = Path.Combine(banc.Travail, "bin");
                Directory.CreateDirectory(bin);
                // A shell script named xdg-open writes its first argument to ouvert.txt, which
                // shows which file the button asked to open.
                File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"" + Path.Combine(banc.Travail, "ouvert.txt") + "\"\n");
                Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
                string path = Environment.GetEnvironmentVariable("PATH");
                // Putting bin first on PATH, with ":" as separator, makes this script the one
                // found.
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                try
                {
                    banc.Demarrer();
                    banc.Cliquer("Journal_button");
                    // Waits for the script to have written something, because it runs in a
                    // separate process.
                    Banc.Pomper(() => File.Exists("ouvert.txt") && File.ReadAllText("ouvert.txt").Length > 0);
                    Assert.Equal("journal_log_sauvegardes.txt", File.ReadAllText("ouvert.txt").Trim());
                }
                finally
                {
                    // PATH is restored even on failure, so other tests find the system programs.
                    Environment.SetEnvironmentVariable("PATH", path);
                }
            }
        }

        [Fact]
        public void Parametres()
        {
            using (var banc = new Banc())
            {
                var form = banc.Demarrer();
                var label = Banc.Prive<Label>(form, "label_info_prochaine_sauvegarde");
                Banc.Attendre(2);
                string avant = label.Text;
                // The first handler enters the admin password; the second edits the settings form
                // and confirms with OK.
                banc.Repondre(Banc.Mot_de_passe("admin"), f =>
                {
                    Banc.Prive<CheckBox>(f, "checkBox_sauvegarde_ftp").Checked = true;
                    Banc.Prive<TextBox>(f, "textBox_serveurFTP").Text = "127.0.0.1:2121";
                    Banc.Prive<TextBox>(f, "textBox_path").Text = "/tmp/copies";
                    Banc.Prive<NumericUpDown>(f, "numericUpDown_backup_interval").Value = 12;
                    // The blank " " entry is meant to be rejected, so only the two real names are
                    // saved.
                    foreach (string nom in new[] { "gestion_commerciale", " ", "donnees_images" })
                    {
                        Banc.Prive<TextBox>(f, "textBox_catalogue").Text = nom;
                        Banc.Prive<Button>(f, "button_ajouter").PerformClick();
                    }
                    Banc.Prive<Button>(f, "button_ok").PerformClick();
                });
                // The handler is called directly; both dialogs are answered by the queued handlers
                // before it returns.
                form.GetType().GetMethod("Params_ToolStripButton1_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });

                Assert.Equal(new[] { "Mdp_admin_Form: Administrateur", "Form_param: Paramètres" }, banc.Dialogues);
                // With the 12 h interval the label text must sort ordinally after its earlier
                // text.
                Assert.True(string.CompareOrdinal(label.Text, avant) > 0);
                string conf = File.ReadAllText(FormAcceuil.file_conf);
                Assert.Contains("<serveurFTP>127.0.0.1:2121</serveurFTP>", conf);
                // The path is saved with a trailing "/" added to what was typed.
                Assert.Contains("<path>/tmp/copies/</path>", conf);
                Assert.Contains("<backup_interval>12</backup_interval>", conf);
                Assert.Equal(new[] { "gestion_commerciale", "donnees_images" },
                    XML_Utils.DeserializeToObject<System.Collections.Generic.List<Classes.Catalogue>>(FormAcceuil.file_Liste_catalogue).Select(c => c.Nom));

                // Au redémarrage, les paramètres sont relus
                form.Dispose();
                // Rerunning Form_param's static initializer resets its fields, so the values
                // checked next can only come from the files read at startup.
                typeof(Form_param).TypeInitializer.Invoke(null, null);
                banc.Demarrer();
                Assert.True(Form_param.sauvegarde_ftp);
                Assert.Equal(12, Form_param.backup_interval);
            }
        }

        [Fact]
        public void Decrypter_fichier_local()
        {
            using (var banc = new Banc())
            {
                byte[] gz = Encoding.UTF8.GetBytes("sauvegarde compressée");
                File.WriteAllBytes("sauv_test.bak.gz", gz);
                // The encrypted file is made directly, and the plain one is deleted so only
                // decryption can recreate it.
                Assert.True(Securite.F_EncryptFile("sauv_test.bak.gz", "sauv_test.bak.gz.cr"));
                File.Delete("sauv_test.bak.gz");
                var form = banc.Demarrer();
                // After the password, the handler fills in the path and decrypts; the final OK
                // closes the result message.
                banc.Repondre(Banc.Mot_de_passe("admin"), f =>
                {
                    Banc.Prive<TextBox>(f, "textBox_fichier").Text = Path.Combine(banc.Travail, "sauv_test.bak.gz.cr");
                    Banc.Prive<Button>(f, "button_decrypter").PerformClick();
                    f.Close();
                }, Banc.Bouton(DialogResult.OK));
                Banc.Prive<ToolStripMenuItem>(form, "fichierLocalToolStripMenuItem").PerformClick();

                // The output goes next to the input, named without the .cr suffix.
                Assert.Equal("MessageBoxForm: Fichier décrypté : " + Path.Combine(banc.Travail, "sauv_test.bak.gz"), banc.Dialogues.Last());
                Assert.Equal(gz, File.ReadAllBytes("sauv_test.bak.gz"));
            }
        }

        [Fact]
        public void Decrypter_fichier_ftp()
        {
            using (var banc = new Banc())
            {
                // An empty change still writes the bench's default settings, so the FTP folder is
                // set up.
                banc.Parametrer(p => { });
                Directory.CreateDirectory(banc.Ftp());
                File.WriteAllText("sauv_test.bak.gz", "sauvegarde compressée");
                // The encrypted file is placed straight into the FTP folder for the form to list.
                Assert.True(Securite.F_EncryptFile("sauv_test.bak.gz", banc.Ftp("sauv_test.bak.gz.cr")));
                string destination = Path.Combine(banc.Travail, "recu");
                Directory.CreateDirectory(destination);
                var form = banc.Demarrer();
                banc.Repondre(Banc.Mot_de_passe("admin"), f =>
                {
                    var liste = Banc.Prive<ListBox>(f, "listBox_fichiers");
                    // The list is expected to show file names only, without a path.
                    liste.SelectedItem = "sauv_test.bak.gz.cr";
                    Banc.Prive<TextBox>(f, "textBox_dossier").Text = destination;
                    Banc.Prive<Button>(f, "button_telecharger").PerformClick();
                    f.Close();
                }, Banc.Bouton(DialogResult.OK));
                Banc.Prive<ToolStripMenuItem>(form, "fichierServeurFTPToolStripMenuItem").PerformClick();

                // The download is decrypted into the chosen folder, again without the .cr suffix.
                Assert.Equal("MessageBoxForm: Fichier décrypté : " + Path.Combine(destination, "sauv_test.bak.gz"), banc.Dialogues.Last());
                Assert.Equal("sauvegarde compressée", File.ReadAllText(Path.Combine(destination, "sauv_test.bak.gz")));
            }
        }

        [Fact]
        public void Mise_a_jour_manuelle()
        {
            using (var banc = new Banc())
            {
                string telecharge = Banc.Servir_mise_a_jour("1.0.0.1");
                var form = banc.Demarrer();
                string changelog = null;
                // Shows the changelog, keeps its text, then starts the update.
                banc.Repondre(f =>
                {
                    Banc.Prive<Button>(f, "button_changelog").PerformClick();
                    changelog = Banc.Prive<TextBox>(f, "textBox_changelog").Text;
                    Banc.Prive<Button>(f, "button_maj").PerformClick();
                });
                form.GetType().GetMethod("Maj_ToolStripButton1_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
                // The file exists once the downloaded update has been launched.
                Banc.Pomper(() => File.Exists("mise_a_jour_lancee.txt"), 20);

                Assert.Equal("Form_AutoUpdateQuestion: Nouvelle version disponible", banc.Dialogues.Single());
                Assert.Equal("Version 1.0.0.1" + Environment.NewLine + "- sauvegarde plus rapide" + Environment.NewLine, changelog);
                Assert.True(File.Exists(telecharge));
                // The log file is expected to be gone after the update starts.
                Assert.False(File.Exists(Log_BraleZo.logFilePath));
            }
        }

        [Fact]
        public void Mise_a_jour_automatique()
        {
            using (var banc = new Banc())
            {
                string telecharge = Banc.Servir_mise_a_jour("1.0.1.0");
                banc.Demarrer();
                Banc.Pomper(() => File.Exists("mise_a_jour_lancee.txt"), 20);

                Assert.Empty(banc.Dialogues);
                Assert.True(File.Exists(telecharge));
                // Demandes reçues par la doublure d'Internet : le serveur de mises à jour n'est joint qu'en HTTPS
                string demandes = File.ReadAllText(Path.Combine(Banc.Dossier, "web.log"));
                // The update server is reached only through a CONNECT on port 443, and never by a
                // plain http GET.
                Assert.Contains("\"CONNECT " + Banc.Maj + ":443 ", demandes);
                Assert.DoesNotContain("\"GET http://" + Banc.Maj, demandes);
            }
        }

        [Fact]
        public void Fermeture()
        {
            using (var banc = new Banc())
            {
                var form = banc.Demarrer();
                // Yes confirms quitting, then the admin password is required before the form
                // closes.
                banc.Repondre(Banc.Bouton(DialogResult.Yes), Banc.Mot_de_passe("admin"));
                form.Close();
                Banc.Pomper(() => form.IsDisposed);

                Assert.Equal(new[] { "MessageBoxForm: Êtes-vous sûr(e) de vouloir quitter ce programme ?\nLes sauvegardes programmées vont être annulées!", "Mdp_admin_Form: Administrateur" }, banc.Dialogues);
                Log_BraleZo.Instance.Dispose();
                // Closing after confirmation and password writes this line, spelling as in the
                // code.
                Assert.Contains("[Aplication] Fermeture manuel", File.ReadAllText(Log_BraleZo.logFilePath));
            }
        }
    }
}
