/*
 * Exercises the rules the backup tasks depend on: timer intervals around the dead period, cleanup
 * of old FTP and local copies, archive replication, file encryption, log trimming, the admin
 * password and error reporting. Each test builds a Banc inside a using block, sets parameters
 * through it when needed, starts the form, then drives private handlers through Banc.Appeler and
 * reads private state through Banc.Prive. Several tests write the static Form_param fields
 * directly between calls, so the order of those writes and calls is part of what each test checks.
 */
using BraleZo.Outils;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace sauv_bd.Tests
{
    /// <summary>Les règles sur lesquelles reposent les tâches : minuteurs, nettoyages, archives, cryptage, journal, erreurs.</summary>
    public class TestsRegles
    {
        /// <summary>
        /// Init_Timer1 is expected to give 30 s outside the dead period, or when there is none, and
        /// inside it the time left until its end plus one minute.
        /// </summary>
        [Fact]
        public void Init_Timer1_avec_et_sans_periode_de_temps_mort()
        {
            using (var banc = new Banc())
            {
                var form = banc.Demarrer();
                var timer1 = Banc.Prive<Timer>(form, "timer1");
                // Writes the three dead-period fields, reruns Init_Timer1 and returns the
                // resulting timer1.Interval, so one form serves every case.
                Func<bool, DateTime, DateTime, int> intervalle = (pause, debut, fin) =>
                {
                    Form_param.break_period = pause;
                    Form_param.break_debut_periode = debut;
                    Form_param.break_fin_periode = fin;
                    Banc.Appeler(form, "Init_Timer1");
                    return timer1.Interval;
                };
                // Both values are read once; the tolerance of 3000 ms in the ranges below covers
                // the time the test itself takes after maintenant.
                DateTime jour = DateTime.Today, maintenant = DateTime.Now;

                Assert.Equal(30000, intervalle(false, jour, jour.AddHours(23)));
                // Période sur un jour : en dehors, 30 s ; dedans, jusqu'à sa fin + 1 min
                Assert.Equal(30000, intervalle(true, jour, jour.AddSeconds(1)));
                // The period runs from midnight to 23:59, so now falls inside it; its end plus one
                // minute is tomorrow's midnight, so the expected interval is (tomorrow 00:00 minus
                // now) in ms, less up to 3 s.
                Assert.InRange(intervalle(true, jour, jour.AddMinutes(23 * 60 + 59)), (jour.AddDays(1) - maintenant).TotalMilliseconds - 3000, (jour.AddDays(1) - maintenant).TotalMilliseconds);
                // Période sur deux jours (début après la fin) : en dehors, 30 s ; dedans, jusqu'à sa fin, le lendemain s'il le faut, + 1 min
                Assert.Equal(30000, intervalle(true, jour.AddSeconds(86399), jour));
                // The start (now + 60 min) comes after the end (now + 30 min), so the period
                // crosses midnight and now lies in its morning part; 30 min left plus 1 min gives
                // 31 × 60000 = 1,860,000 ms, minus up to 3000 ms.
                Assert.InRange(intervalle(true, maintenant.AddMinutes(60), maintenant.AddMinutes(30)), 31 * 60000 - 3000, 31 * 60000);
            }
        }

        [Fact]
        public void Timer1_Tick_pendant_la_periode_de_temps_mort()
        {
            using (var banc = new Banc())
            {
                // backup_interval = 2 is expected to come back as the timer interval after a
                // skipped tick.
                banc.Parametrer(p => { p.sauvegarde_local = true; p.backup_interval = 2; p.break_period = true; });
                var form = banc.Demarrer();
                DateTime jour = DateTime.Today;
                // The first period covers the whole day; the second starts at 23:59:59 and ends at
                // 23:59:58, so it wraps and covers all but one second; in both cases now is
                // inside.
                foreach (var periode in new[] { new[] { jour, jour.AddSeconds(86399) }, new[] { jour.AddSeconds(86399), jour.AddSeconds(86398) } })
                {
                    Form_param.break_debut_periode = periode[0];
                    Form_param.break_fin_periode = periode[1];
                    Banc.Appeler(form, "Timer1_Tick", null, EventArgs.Empty);

                    Assert.False(Banc.Prive<bool>(form, "sauvegarde_en_cours"));
                    // 2 h × 3600 × 1000 = 7,200,000 ms: the interval is reset to the backup
                    // interval and not to the dead-period remainder.
                    Assert.Equal(2 * 3600 * 1000, Banc.Prive<Timer>(form, "timer1").Interval);
                }
                // The log instance is disposed before its file is read below.
                Log_BraleZo.Instance.Dispose();
                // One log line is expected for each of the two ticks skipped.
                Assert.Equal(2, File.ReadAllLines(Log_BraleZo.logFilePath).Count(l => l.Contains("pendant la période de temps mort")));
            }
        }

        [Fact]
        public void Ftp_supprimer_ancienne_version_garde_6_fichiers()
        {
            using (var banc = new Banc())
            {
                banc.Parametrer(p => p.sauvegarde_ftp = true);
                var form = banc.Demarrer();
                string dossier = banc.Creer_dossier_ftp();
                // Names follow sauv_<n>_base_<dd_MM_yyyy>_10_00.bak.gz.cr, with the date set age
                // days in the past so the cleanup can read it from the name.
                Action<int, int> deposer = (numero, age) => File.WriteAllText(Path.Combine(dossier, "sauv_" + numero + "_base_" + DateTime.Today.AddDays(-age).ToString("dd_MM_yyyy") + "_10_00.bak.gz.cr"), "");
                for (int i = 1; i <= 6; i++)
                    deposer(i, 40 + i);
                File.WriteAllText(Path.Combine(dossier, "autre_fichier.txt"), "");

                // 6 anciennes : rien n'est supprimé
                Banc.Appeler(form, "Ftp_supprimer_ancienne_version", banc.Sousrep);
                // Six old backups plus the other file make 7, and with only 6 backups nothing is
                // removed.
                Assert.Equal(7, Directory.GetFiles(dossier).Length);

                // 8 anciennes et une récente : les anciennes partent jusqu'à 6 fichiers, la récente reste
                deposer(7, 50);
                // Ages 50 and 31 count as old here, which makes eight old backups; age 2 counts as
                // recent.
                deposer(8, 31);
                deposer(9, 2);
                Banc.Appeler(form, "Ftp_supprimer_ancienne_version", banc.Sousrep);
                // Old backups are removed until 6 sauv_ files remain, the recent one is one of
                // them, and files without the sauv_ prefix are not touched.
                Assert.Equal(6, Directory.GetFiles(dossier, "sauv_*").Length);
                Assert.Single(Directory.GetFiles(dossier, "sauv_9_*"));
                Assert.True(File.Exists(Path.Combine(dossier, "autre_fichier.txt")));
            }
        }

        [Fact]
        public void Supprimer_ancienne_sauvegarde_local_selon_l_age()
        {
            using (var banc = new Banc())
            {
                // Files older than 30 days are meant to be removed from the local copies folder.
                banc.Parametrer(p => { p.sauvegarde_local = true; p.backup_nbJourSuppr = 30; });
                var form = banc.Demarrer();
                string copies = Path.Combine(banc.Travail, "copies");
                Directory.CreateDirectory(copies);
                foreach (var fichier in new[] { "sauv_ancienne.gz.cr", "ancienne.cr", "ancien.txt", "sauv_recente.gz.cr" })
                {
                    File.WriteAllText(Path.Combine(copies, fichier), "");
                    // Every file except the recent one is dated 31 days back, one day past the
                    // limit.
                    if (!fichier.Contains("recente"))
                        File.SetLastWriteTime(Path.Combine(copies, fichier), DateTime.Now.AddDays(-31));
                }
                // 0 jour : pas de nettoyage, comme sur le serveur FTP
                Form_param.backup_nbJourSuppr = 0;
                Banc.Appeler(form, "Supprimer_ancienne_sauvegarde_local");
                // A limit of 0 turns cleanup off, so all 4 files stay even though three are old.
                Assert.Equal(4, Directory.GetFiles(copies).Length);

                Form_param.backup_nbJourSuppr = 30;
                Banc.Appeler(form, "Supprimer_ancienne_sauvegarde_local");

                // Only the old .cr files go; the old .txt stays, so the age rule applies to
                // encrypted backups alone.
                Assert.Equal(new[] { "ancien.txt", "sauv_recente.gz.cr" }, Directory.GetFiles(copies).Select(Path.GetFileName).OrderBy(n => n));
            }
        }

        [Fact]
        public void Archive_deja_envoyee_n_est_pas_renvoyee()
        {
            using (var banc = new Banc())
            {
                banc.Parametrer(p => p.sauvegarde_ftp = true);
                var form = banc.Demarrer();
                // NormeNomFichier must give the same key for "Caisse.ZIP" and "caisse.zip.cr", so
                // case and the .cr suffix are ignored when local and remote names are compared.
                Assert.Equal(Banc.Appeler(form, "NormeNomFichier", "Caisse.ZIP"), Banc.Appeler(form, "NormeNomFichier", "caisse.zip.cr"));
                Directory.CreateDirectory(Banc.Archives);
                File.WriteAllText(Banc.Archives + "Caisse.ZIP", "archive");
                File.WriteAllText(Banc.Archives + "nouvelle.gz", "archive");
                string cloud = banc.Creer_dossier_ftp("Archives");
                File.WriteAllText(Path.Combine(cloud, "caisse.zip.cr"), "déjà envoyée");

                // Caisse.ZIP already has a match on the server and is skipped, so its remote
                // content stays unchanged; nouvelle.gz has none and is uploaded with .cr appended.
                Assert.Equal("OK", Banc.Appeler(form, "Replication_Dossier_Archive"));
                Assert.Equal("déjà envoyée", File.ReadAllText(Path.Combine(cloud, "caisse.zip.cr")));
                Assert.True(File.Exists(Path.Combine(cloud, "nouvelle.gz.cr")));

                // Un envoi refusé par le serveur (dossier où l'utilisateur FTP ne peut pas écrire) : la réplication est en échec
                Directory.CreateDirectory(Banc.Archives + @"2025\");
                File.WriteAllText(Banc.Archives + @"2025\" + "fevrier.zip", "archive");
                Directory.CreateDirectory(Path.Combine(cloud, "2025"));
                // A failed upload for a file in a subfolder turns the whole result into a string
                // with this prefix in place of "OK".
                Assert.StartsWith("Upload archive - Erreur Upload FTP", (string)Banc.Appeler(form, "Replication_Dossier_Archive"));
            }
        }

        [Fact]
        public void Securite_refuse_un_fichier_qui_n_est_pas_crypte_par_elle()
        {
            using (var banc = new Banc())
            {
                // The relative paths resolve in the bench's current directory.
                File.WriteAllText("pas_a_nous.cr", "ceci n'est pas une sauvegarde cryptée");
                // Decrypting plain text must fail and leave no output file behind.
                Assert.False(Securite.F_DecryptFile("pas_a_nous.cr", "sortie"));
                Assert.False(File.Exists("sortie"));

                // Un fichier crypté tronqué : échec, et pas de fichier à moitié écrit
                File.WriteAllText("clair.txt", new string('x', 1000));
                Assert.True(Securite.F_EncryptFile("clair.txt", "tronque.cr"));
                // The first 500 bytes of a real encrypted 1000-byte file are kept, so the header
                // is valid but the data stops short.
                File.WriteAllBytes("tronque.cr", File.ReadAllBytes("tronque.cr").Take(500).ToArray());
                Assert.False(Securite.F_DecryptFile("tronque.cr", "sortie"));
                Assert.False(File.Exists("sortie"));

                // A missing input returns false for both directions instead of throwing.
                Assert.False(Securite.F_DecryptFile("absent.cr", "sortie"));
                Assert.False(Securite.F_EncryptFile("absent.txt", "sortie"));
            }
        }

        [Fact]
        public void Journal_suppression_des_lignes_obsoletes()
        {
            using (var banc = new Banc())
            {
                // Lines begin with a date in invariant dd/MM/yyyy HH:mm:ss format, as
                // SuppressionLignesObsoletes parses them.
                Func<int, string> ligne = jours => DateTime.Now.AddDays(-jours).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " il y a " + jours + " jours";
                File.WriteAllLines(Log_BraleZo.logFilePath, new[] { ligne(45), ligne(29), "ligne sans date", ligne(31) });
                Log_BraleZo.SuppressionLignesObsoletes();

                Assert.Equal(new[] { ligne(29), "ligne sans date" }, File.ReadAllLines(Log_BraleZo.logFilePath));
            }
        }

        [Fact]
        public void Mauvais_mot_de_passe_administrateur()
        {
            using (var banc = new Banc())
            {
                var form = banc.Demarrer();
                string reste = null;
                // The first handler answers the admin password form and the second the message
                // box; the wrong-password message box appears while the first handler is still
                // running inside Mot_de_passe.
                banc.Repondre(f =>
                {
                    Banc.Mot_de_passe("faux")(f);
                    // Records the password box text and whether the form is still open right after
                    // the refusal, then cancels.
                    reste = Banc.Prive<TextBox>(f, "textBox_mdp").Text + (f.Visible ? "|ouvert" : "|fermé");
                    Banc.Prive<Button>(f, "button_annuler").PerformClick();
                }, Banc.Bouton(DialogResult.OK));
                Banc.Appeler(form, "Params_ToolStripButton1_Click", null, EventArgs.Empty);

                Assert.Equal(new[] { "Mdp_admin_Form: Administrateur", "MessageBoxForm: Mot de passe incorrect" }, banc.Dialogues);
                // An empty box and "|ouvert" mean the box is cleared and the form stays open for
                // another try.
                Assert.Equal("|ouvert", reste);
            }
        }

        [Fact]
        public void Lignes_d_erreur_de_la_sauvegarde()
        {
            using (var banc = new Banc())
            {
                // Catalogue inconnu du serveur : la ligne d'erreur, et son compte rendu à l'API
                int avant = Banc.Nombre_comptes_rendus();
                // The extra argument names the catalogue to back up; this name is expected not to
                // exist.
                banc.Parametrer(p => { p.sauvegarde_bdd = true; p.sauvegarde_ftp = true; }, "catalogue_inconnu");
                var form = banc.Demarrer();
                banc.Sauvegarder();
                Assert.Contains("Echec Impossible de se connecter à la base de donnée catalogue_inconnu. Sauvegarde annulée.", banc.Lignes_grille());
                // The report sent for the failure is read by its index, counted from the total
                // taken before the run.
                string json = Banc.Compte_rendu_suivant(avant);
                Assert.Contains("\"Dcs_soc_id\":-1,\"Dcs_date\"", json);
                // The error reported to the API is the grid message with the FTP login added in
                // brackets, and Dcs_soc_id is -1 because no company could be read.
                Assert.Contains("\"Dcs_ok\":\"N\",\"Dcs_erreur\":\"Impossible de se connecter à la base de donnée catalogue_inconnu. Sauvegarde annulée. [Login FTP: sauvbd]\"", json);
                // The first form is disposed before a second one is started on the same bench.
                form.Dispose();

                // BACKUP DATABASE en échec, suivi d'un autre catalogue : le message du serveur dans la grille et dans l'alerte
                File.WriteAllText(Banc.Base("test_donnees_images_corrompue"), "pas une base SQLite");
                // The corrupt catalogue comes first and a valid one second, to show that one
                // failure does not stop the next catalogue.
                banc.Parametrer(p => { p.sauvegarde_bdd = true; p.sauvegarde_local = true; }, "test_donnees_images_corrompue", Banc.Catalogue);
                banc.Demarrer();
                banc.Sauvegarder();
                // The server's own message ("file is not a database") appears in the first grid
                // line.
                Assert.StartsWith("Echec file is not a database", banc.Lignes_grille().First());
                Assert.Contains("OK Base de donnée " + Banc.Catalogue + " copie locale réussi ", banc.Lignes_grille());
                // The same message is also shown in the single open Alert_Erreur_Form.
                Assert.Contains("file is not a database", Banc.Prive<TextBox>(Application.OpenForms.OfType<Alert_Erreur_Form>().Single(), "textBox_message").Text);
            }
        }

        [Fact]
        public void Connexion_Internet_trop_lente()
        {
            using (var banc = new Banc())
            {
                var form = banc.Demarrer();
                // Un proxy qui ne répond jamais : le délai de 10 s de la vérification est dépassé
                var muet = new TcpListener(IPAddress.Loopback, 0);
                // Port 0 lets the system pick a free port; the listener is started but never
                // accepts, so a connection through it gets no reply.
                muet.Start();
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                // IsConnectedToInternet is expected to go through http_proxy and so hit the silent
                // listener.
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)muet.LocalEndpoint).Port);
                try
                {
                    var verification = (Task<bool>)Banc.Appeler(form, "IsConnectedToInternet");
                    // The UI loop is pumped until the task ends, bounded by 30, so the check's own
                    // 10 s timeout has time to fire.
                    Banc.Pomper(() => verification.IsCompleted, 30);
                    Assert.False(verification.Result);
                }
                finally
                {
                    // The previous proxy value is restored and the port closed even if an
                    // assertion fails, so later tests are not affected.
                    Environment.SetEnvironmentVariable("http_proxy", proxy);
                    muet.Stop();
                }
            }
        }

        [Fact]
        public void Mise_a_jour_meme_version()
        {
            using (var banc = new Banc())
            {
                string telecharge = Banc.Servir_mise_a_jour("1.0.0.0");
                var form = banc.Demarrer();
                // OK closes the "up to date" message, then No declines downloading the same
                // version.
                banc.Repondre(Banc.Bouton(DialogResult.OK), Banc.Bouton(DialogResult.No));
                Banc.Appeler(form, "Maj_ToolStripButton1_Click", null, EventArgs.Empty);
                Banc.Pomper(() => banc.Dialogues.Count == 2);

                Assert.Equal(new[] { "MessageBoxForm: Votre programme est à jour", "MessageBoxForm: La version sur le serveur est la même, voulez vous quand même la télécharger ?" }, banc.Dialogues);
                // Because the answer was No, nothing is downloaded.
                Assert.False(File.Exists(telecharge));
            }
        }
    }
}
