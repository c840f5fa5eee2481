/*
 * A tray-resident backup window. Timers schedule backups and update checks. Each backup run backs
 * up the SQL Server catalogues and a chosen folder into C:\gc\Temp, compresses and encrypts them,
 * then uploads them by FTP and/or moves them to a local folder. Sauvegarde starts Sauvegarde_Async
 * on a separate thread, and after each stage the results go back to the UI thread through
 * BeginInvoke to the *_Resync methods. Those methods write journal rows, show balloon tips and
 * alert windows, and record errors per catalogue under the lock verrou_erreurs. When FTP backup is
 * on, OnCompleted then posts one status record per catalogue to a web API. The UI and the worker
 * share the flags sauvegarde_en_cours and sauvegarde_annulee, and settings are read from static
 * Form_param fields loaded in Raz.
 */
using Newtonsoft.Json;
using sauv_bd.Classes;
using BraleZo.BD;
using BraleZo.Outils;
using BraleZo.RecupErreur;
using sauv_bd.FTP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AutoUpdaterDotNET;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using sauv_bd.Properties;
using System.Diagnostics;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;

namespace sauv_bd
{
    public partial class FormAcceuil : Form
    {

        // LIENS STATIC
        private const string lien_sauvBD_xml = "https://www.backup-maj.example/AutoUpdate/SauvBD.xml";

        // VARIABLES
        private List<Tuple<string, int>> liste_erreur_lors_de_la_sauvegarde = new List<Tuple<string, int>>();
        // La liste est modifiée par le thread de la sauvegarde et par le thread UI
        private readonly object verrou_erreurs = new object();

        // Backup est effectué dans un thread pour ne pas bloquer l'application
        Thread _backgroundThread;

        /// <summary>
        /// Index in liste_catalogue of the catalogue being backed up. It is set back to 0 after the
        /// catalogue loop, so errors from the folder and archive stages replace the error entry of
        /// catalogue index 0.
        /// </summary>
        private int Id_catalogue_en_cours = 0;

        /// <summary>
        /// This list and the next two get one entry per catalogue, in loop order, so index i
        /// matches liste_catalogue[i]. When a catalogue's company row could not be read, the
        /// entries are "-1" and empty strings.
        /// </summary>
        private List<string> liste_soc_id;
        private List<string> liste_soc_nom;
        private List<string> liste_soc_raison;

        /// <summary>
        /// Working folder for the .bak, .gz and .gz.cr files of a run. It ends with a backslash, so
        /// callers append a file name directly. Supprimer_fichier_temporaire empties it after each
        /// run.
        /// </summary>
        private const string folder_temp_path = @"C:\gc\Temp\";
        /// <summary>
        /// Local archive tree that is copied to the FTP server under &lt;sousrep&gt;\Archives when
        /// FTP backup is enabled.
        /// </summary>
        private const string folder_archive = @"C:\gc\archives\";

        /// <summary>
        /// Set by Replication_Dossier_Archive. SauvegardeArchive_Resync reports the archive result
        /// only while it is true.
        /// </summary>
        private bool sauvegarde_archive = false;
        /// <summary>
        /// Replication_Dossier_Archive sets it to empty before replication starts and returns "OK"
        /// when it is still empty afterwards.
        /// </summary>
        private string erreur_replication_archive = ""; // dernier échec (dossier ou envoi) de la réplication des archives

        /// <summary>
        /// Delay of the first timer2 tick after Raz, 5 s, so the first update check comes soon
        /// after start. Timer2_Tick then switches to delai_timer_check_sauvegarde.
        /// </summary>
        private const int delai_timer_premier_check_sauvegarde = 5000;
        /// <summary>
        /// Delay of 30 s before the first scheduled backup when the current time is outside the
        /// break period, or when no break handling applies.
        /// </summary>
        private int delai_premier_sauv = 30000;
        /// <summary>
        /// 3 600 000 ms, that is one hour between update checks after the first one.
        /// </summary>
        private const int delai_timer_check_sauvegarde = 3600000;
        /// <summary>
        /// True from Sauvegarde until the end of Sauvegarde_Async or OnCompleted. The worker reads
        /// it before each stage, so clearing it (Cancel button) prevents the stages that have not
        /// started yet but does not interrupt the one in progress.
        /// </summary>
        private bool sauvegarde_en_cours = false;
        /// <summary>
        /// True for an update check the user asked for, where dialogs are shown and a confirmation
        /// is requested. False for the hourly check, which installs an available update without
        /// asking.
        /// </summary>
        private bool afficheMessage_MAJ = false;
        /// <summary>
        /// Set only by the Cancel button and reset at the start of each run. While it is true the
        /// Resync methods log one cancellation row and report nothing else, and
        /// EnvoyerDonneesBraleZo sends nothing.
        /// </summary>
        private bool sauvegarde_annulee = false;

        /// <summary>
        /// This name and the catalogue list name are relative paths, so they resolve against the
        /// process working directory.
        /// </summary>
        public const string file_conf = "configuration_sauvBd.xml";
        public const string file_Liste_catalogue = "Liste_catalogue_sauvBd.xml";
        /// <summary>
        /// Reloaded from file_Liste_catalogue at the start of every run. It is read again later by
        /// EnvoyerDonneesBraleZo for the same indices.
        /// </summary>
        private List<Catalogue> liste_catalogue;

        /// <summary>
        /// Name of the current catalogue's backup file. It is built as
        /// sauv_..._&lt;date&gt;_&lt;time&gt;.bak, compressed to &lt;name&gt;.gz and encrypted to
        /// &lt;name&gt;.gz.cr. Before upload ".gz.cr" is appended to the variable itself, so it
        /// then names the encrypted file.
        /// </summary>
        private string pbdd_NomSauvegarde;
        /// <summary>
        /// Time at which the next scheduled tick is expected, shown in the label and in the log.
        /// OnCompleted compares it with the current time to decide whether to reschedule.
        /// </summary>
        private DateTime date_prochaine_sauv_auto;

        private const bool mForce_Suppression_FTP = true;  // Doit on supprimer en surplus du nb d iterations FTP, les iterations definies ou on  conserver une sauvegarde avant suppression (sauvegarde compte comptable ...)


        #region Constructeur
        /// <summary>
        /// Registers the handlers for session end and application exit before anything else runs,
        /// and writes the start banner to the log.
        /// </summary>
        public FormAcceuil()
        {
            // ON INITIALISE LE COMPOSANT
            InitializeComponent();

            // At the end of a Windows session the handler logs a line and calls
            // Environment.Exit(0), so the close confirmation in FormAccueil_FormClosing is never
            // shown.
            Microsoft.Win32.SystemEvents.SessionEnding +=
                new Microsoft.Win32.SessionEndingEventHandler(SystemEvents_SessionEnding);


            // The title includes the product version. Raz copies it into the tray icon tooltip.
            Text = "SAUVEGARDE AUTO V." + Application.ProductVersion.ToString();

            new Log_BraleZo();
            Log_BraleZo.Instance.Log_new_rubrique();
            Log_BraleZo.Instance.Log("*****************START**********************");
            Log_BraleZo.Instance.Log("[Application][" + Text + "] Démarrage");

            // Logs the shutdown and disposes the log when the message loop ends, whatever caused
            // it.
            Application.ApplicationExit += this.OnApplicationExit;
        }
        #endregion

        #region FormAccueil_Load()
        /// <summary>
        /// The window starts minimized. FormAccueil_SizeChanged reacts by hiding the taskbar button
        /// and showing the tray icon, so the application lives in the tray from the start.
        /// </summary>
        private void FormAccueil_Load(object sender, EventArgs e)
        {

            // SI IL Y A UN ERREUR L'APPLICATION SE MET AUTOMATIQUEMENT DANS LA SYSTEM-TRAY (barre indicateur)
            // ON DECLARE LA FENETRE MINIMISEE
            try
            {

                //IL NE FAUT PAS QUE LE PROCESSUS SOIT DEJA VISIBLE POUR LE MINIMISER
                WindowState = FormWindowState.Minimized;
                // Raz loads the settings and starts both timers; a failure there is logged by Raz
                // itself.
                Raz();
            }
            catch (Exception ex)
            {
                ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + Application.ProductVersion.ToString());
            }

        }
        #endregion

        #region Raz()
        /// <summary>
        /// Reloads the settings and restarts both timers. It runs at load and again each time the
        /// settings dialog is accepted, so a changed schedule takes effect at once. Configuration
        /// must be loaded before Init_Timer1, which reads Form_param.
        /// </summary>
        private void Raz()
        {
            try
            {
                new Form_param();

                // ON CHARGE LES VARIABLES ENREGISTRÉES DANS LE FICHIER XML
                Form_param.Charger_fichier_configuration();

                // The temp folder is created once and marked hidden. An existing folder keeps its
                // attributes.
                if (!Directory.Exists(folder_temp_path))
                {
                    // Creation du dossier temporaire + attribut caché
                    var d = Directory.CreateDirectory(folder_temp_path);
                    d.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                }

                // The tray tooltip repeats the window title, including the version.
                notifyIcon1.Text = Text;

                // Initialisation au démarrage de l'application du timer qui va déclencher la sauvegarde
                Init_Timer1();

                // timer2 goes back to 5 s, so an update check follows shortly after every Raz,
                // including after a settings change.
                timer2.Interval = delai_timer_premier_check_sauvegarde;
                timer2.Enabled = true;
                timer2.Start();
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                Log_BraleZo.Instance.Log("[Application][" + Text + "] Démarrage échoué");
            }

        }

        #endregion

        #region Init_Timer1()
        /// <summary>
        /// Chooses the delay before the first scheduled backup. It is 30 s when the current time is
        /// outside the break period, or when break handling does not apply. Inside the break it is
        /// the time until one minute after the break ends. Example: break 22:00–06:00 at 23:30 is
        /// inside the break; 06:00 today has passed, so the target is 06:01 tomorrow, 6 h 31 min
        /// away, which gives an interval of 23 460 000 ms.
        /// </summary>
        private void Init_Timer1()
        {
            try
            {
                // The timer is stopped while its interval is worked out. The finally restarts it
                // even if the calculation throws.
                timer1.Stop();

                DateTime dateNow = DateTime.Now;

                // Break windows apply only to periodic backups, meaning backup_interval above 0
                // and not backup_ponctuel. Every other case uses the fixed 30 s delay.
                if (!Form_param.backup_ponctuel &&
                    Form_param.backup_interval > 0)
                {
                    // Without a break period the first backup starts 30 s after this call.
                    if (Form_param.break_period)
                    {
                        DateTime? date_prochaine_sauv_TEMP = null;

                        // Période sur deux jours
                        if (Form_param.break_debut_periode > Form_param.break_fin_periode)
                        {
                            // A start later than the end means the break spans midnight, for
                            // example 22:00–06:00. Outside the break is then the window where end
                            // < now < start. Exactly 22:00 or 06:00 counts as inside.
                            if (dateNow.TimeOfDay < Form_param.break_debut_periode.TimeOfDay &&
                                dateNow.TimeOfDay > Form_param.break_fin_periode.TimeOfDay)
                            {
                                // Affectation du tick de l'interval TIMER avec délai delai_premier_sauv
                                timer1.Interval = delai_premier_sauv;
                            }
                            else
                            {
                                // Inside the break: aim at today's end time, and move it to
                                // tomorrow when that time has already passed. Example: at 23:30
                                // with end 06:00, today's 06:00 is past, so tomorrow's is used.
                                date_prochaine_sauv_TEMP = new DateTime(dateNow.Year, dateNow.Month, dateNow.Day,
                                                                        Form_param.break_fin_periode.Hour,
                                                                        Form_param.break_fin_periode.Minute,
                                                                        Form_param.break_fin_periode.Second);

                                // Equal times also move to tomorrow, so the target is always
                                // strictly after now.
                                if (date_prochaine_sauv_TEMP <= dateNow)
                                {
                                    date_prochaine_sauv_TEMP = ((DateTime)date_prochaine_sauv_TEMP).AddDays(1);
                                }
                            }
                        }
                        // Période sur un jour
                        else
                        {
                            // Si pas dans la période de temps mort
                            if (dateNow.TimeOfDay < Form_param.break_debut_periode.TimeOfDay || dateNow.TimeOfDay > Form_param.break_fin_periode.TimeOfDay)
                            {
                                // Affectation du tick de l'interval TIMER avec délai delai_premier_sauv
                                timer1.Interval = delai_premier_sauv;
                            }
                            else
                            {
                                // Break within one day, for example 12:00–14:00. At 13:00 the
                                // target is 14:00 today. At 11:00 the time is outside the break,
                                // so the 30 s branch above was taken instead.
                                date_prochaine_sauv_TEMP = new DateTime(dateNow.Year, dateNow.Month, dateNow.Day,
                                                                        Form_param.break_fin_periode.Hour,
                                                                        Form_param.break_fin_periode.Minute,
                                                                        Form_param.break_fin_periode.Second);

                                if (date_prochaine_sauv_TEMP <= dateNow)
                                {
                                    date_prochaine_sauv_TEMP = ((DateTime)date_prochaine_sauv_TEMP).AddDays(1);
                                }
                            }
                        }

                        // Null means the 30 s delay is already set and nothing more is needed.
                        if (date_prochaine_sauv_TEMP != null)
                        {
                            // One minute past the break end, so at the tick the current time is
                            // strictly after the end and Timer1_Tick's "outside the break" test
                            // passes.
                            date_prochaine_sauv_TEMP = ((DateTime)date_prochaine_sauv_TEMP).AddMinutes(1);

                            // Calcul de l'interval en millisecondes de la prochaine sauvegarde
                            TimeSpan duree_second = ((DateTime)date_prochaine_sauv_TEMP) - dateNow;
                            // Seconds times 1000 gives whole milliseconds. The target is at least
                            // one minute and at most about a day and a minute ahead, so the value
                            // stays between 60 000 and roughly 86 460 000. That is above the
                            // timer's minimum of 1 and well below Int32's maximum.
                            int interval_milliseconds = (Int32)(duree_second.TotalSeconds * 1000);

                            // Affectation du tick de l'interval TIMER avec interval_milliseconds
                            timer1.Interval = interval_milliseconds;
                        }
                    }

                    // Pas de période de temps mort
                    else
                    {
                        // Affectation du tick de l'interval TIMER avec délai delai_premier_sauv
                        timer1.Interval = delai_premier_sauv;
                    }
                }
                else
                {
                    // Backup programmé pas forcément a des horaires fixes
                    // Affectation du tick de l'interval TIMER avec délai delai_premier_sauv
                    timer1.Interval = delai_premier_sauv;
                }

                // The time shown is the current time plus the interval that was actually set, so
                // it matches when the timer will tick.
                date_prochaine_sauv_auto = DateTime.Now;
                date_prochaine_sauv_auto = date_prochaine_sauv_auto.AddMilliseconds(timer1.Interval);

                // Invoke puts the label update on the UI thread, because Init_Timer1 is also
                // called from OnCompleted at the end of a backup run.
                label_info_prochaine_sauvegarde.Invoke(new Action(() =>
                {
                    label_info_prochaine_sauvegarde.Text = "Prochaine sauvegarde le: " + date_prochaine_sauv_auto.ToString("dd/MM/yyyy HH:mm:ss");
                }));
                
                Log_BraleZo.Instance.Log_new_rubrique();
                Log_BraleZo.Instance.Log("[Timer] Prochaine sauvegarde le: " + date_prochaine_sauv_auto.ToString("dd/MM/yyyy HH:mm:ss"));
            }
            catch (Exception ex)
            {
                // On failure the label shows the same time tomorrow, while timer1 keeps whatever
                // interval it had before; the finally restarts it.
                date_prochaine_sauv_auto = DateTime.Now;
                date_prochaine_sauv_auto = date_prochaine_sauv_auto.AddDays(1);

                label_info_prochaine_sauvegarde.Invoke(new Action(() =>
                {
                    label_info_prochaine_sauvegarde.Text = "Prochaine sauvegarde le: " + date_prochaine_sauv_auto.ToString("dd/MM/yyyy HH:mm:ss");
                }));

                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                Log_BraleZo.Instance.Log("[Application][Initialisation du timer1 échouée " + Text + "]");
            }
            finally
            {
                // The timer always restarts here, so a failed calculation does not stop scheduled
                // backups.
                timer1.Start();
            }
        }
        #endregion

        #region Sauvegarde()
        /// <summary>
        /// Starts a backup run from the button or from timer1. It refuses to start while another
        /// run is active, resets the flags and the file name, logs the current settings, shows the
        /// progress controls and starts the worker thread. The work itself is in Sauvegarde_Async,
        /// and OnCompleted follows it.
        /// </summary>
        private void Sauvegarde()
        {
            try
            {
                Log_BraleZo.Instance.InitializeStreamWriter();

                // A second start while a run is active gets a message box and a log line, and
                // nothing else happens.
                if (sauvegarde_en_cours)
                {
                    MessageBox.Show("Veuillez attendre la fin d'upload avant de lancer une nouvelle sauvegarde !");
                    Log_BraleZo.Instance.Log("[Sauvegarde] Une tentative de sauvegarde est déja en cours - Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
                    return;
                }

                // The flag is set before the thread exists, so a click or a tick in the meantime
                // is refused. Clearing the cancel flag here also re-enables reporting for this
                // run.
                sauvegarde_en_cours = true;
                sauvegarde_annulee = false;

                // The name is cleared so nothing from the previous run remains before the first
                // catalogue sets it again.
                pbdd_NomSauvegarde = "";

                Log_BraleZo.Instance.Log_new_tentative();
                Log_BraleZo.Instance.Log("[Sauvegarde] Nouvelle tentative de sauvegarde - Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);

                Log_BraleZo.Instance.Log_new_rubrique();
                Log_BraleZo.Instance.Log_parametrage();

                SetLabel("Début de la sauvegarde...");

                SetProgressBarVisible(true);

                // The thread body is an async lambda. It runs Sauvegarde_Async, and the finally
                // calls OnCompleted once that task has finished, whether it ended normally or not.
                _backgroundThread = null;
                _backgroundThread = new Thread(async () =>
                {
                    try
                    {
                        await Sauvegarde_Async();
                    }
                    finally
                    {
                        OnCompleted();
                    }
                });

                // The apartment state can only be set before Start, so it is set here, on the
                // thread that has not started yet.
                _backgroundThread.SetApartmentState(ApartmentState.STA);
                _backgroundThread.Start();
                // The working icon is set after SetProgressBarVisible(true), which resets the icon
                // to the idle image. Reversing the two calls would leave the idle icon during the
                // run.
                notifyIcon1.Icon = Properties.Resources.FloppyWork;
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }

        }
        /// <summary>
        /// Runs after the worker task has finished. It clears the running flag and hides the
        /// progress controls, which also resets the tray icon. It reschedules if the planned time
        /// has already passed, deletes the temporary files, and posts the status of each catalogue
        /// when FTP backup is on.
        /// </summary>
        private async void OnCompleted()
        {
            sauvegarde_en_cours = false;

            SetProgressBarVisible(false);

            // Timer1_Tick moves date_prochaine_sauv_auto forward before it starts a run. This
            // reset therefore happens only when a run lasted past that time, or when the time had
            // passed for some other reason.
            if (this.date_prochaine_sauv_auto <= DateTime.Now)
            {
                Init_Timer1();
            }

            // Temporary files are deleted only after every stage has read them. That includes the
            // uploads, which read from folder_temp_path.
            Supprimer_fichier_temporaire();

            if(Form_param.sauvegarde_ftp)
            {
                // The status report runs on a thread-pool thread, using the errors and company
                // lists this run left behind.
                await Task.Run(() => EnvoyerDonneesBraleZo());
            }
        }

        /// <summary>
        /// Performs one run in a fixed order. First, for each catalogue: read its company row, back
        /// up the database to .bak, compress it, encrypt it, then upload it and/or move it to the
        /// local folder. Then the same for the configured folder, then replication of the archive
        /// tree, then the upload of the log file. Before each stage it checks sauvegarde_en_cours,
        /// so a cancel skips the stages that follow. Results go to the UI thread through
        /// BeginInvoke, and labels and journal rows go through SetLabel and Ecrire_journal_UI,
        /// which hand the work to the UI thread themselves.
        /// </summary>
        private async Task Sauvegarde_Async()
        {
            try
            {
                // Récupération de la liste des catalogue
                liste_catalogue = XML_Utils.DeserializeToObject<List<Catalogue>>(file_Liste_catalogue);

                liste_soc_id = new List<string>();
                liste_soc_nom = new List<string>();
                liste_soc_raison = new List<string>();

                // Errors from the previous run are dropped here, so RecupErreur_Catalogue_en_cours
                // only sees this run's messages.
                liste_erreur_lors_de_la_sauvegarde = new List<Tuple<string, int>>();

                // One table for all catalogues. Each Fill appends rows, so row 0 always comes from
                // the first catalogue whose query returned rows. That row names every backup file
                // of the run.
                DataTable dtSociete = new DataTable();

                // Sauvegarde des donnees en local
                for (int i = 0; i < liste_catalogue.Count; i++)
                {
                    // Used below by AjouterErreur, and after the loop by the folder and archive
                    // stages.
                    Id_catalogue_en_cours = i;

                    // Recuperation du catalogue en cours
                    string catalogue = liste_catalogue[i].Nom;

                    // An empty placeholder for each catalogue index, so an empty message later
                    // means that catalogue had no error. AjouterErreur replaces it when something
                    // fails.
                    lock (verrou_erreurs)
                    {
                        liste_erreur_lors_de_la_sauvegarde.Add(new Tuple<string, int>("", i));
                    }

                    const string mssql = "sql";
                    ClassBD clcatalogue = new ClassBD(mssql, catalogue, Form_param.bdd_serveur, Form_param.bdd_instance);

                    //TEST CONNEXION AU CATALOGUE
                    try
                    {
                        // Tests the connection. If Open fails, the outer catch logs the error,
                        // adds placeholder company values and skips this catalogue with continue.
                        // The finally closes the connection in every case.
                        clcatalogue.Cmd.Connection.Open();

                        // On ne fait pas le fetch de la société sur le catalogue donnees_images.
                        bool is_donnees_image = catalogue.ToLowerInvariant().Contains("donnees_images");
                        // A catalogue whose name contains donnees_images, in any letter case,
                        // skips the company query and gets the placeholder values.
                        if (!is_donnees_image)
                        {
                            try
                            {
                                clcatalogue.Trans = clcatalogue.Cmd.Connection.BeginTransaction();
                                clcatalogue.Cmd.Transaction = clcatalogue.Trans;
                                string requete_select = "SELECT soc_id, soc_nom_courant, soc_raison_sociale FROM societe";

                                clcatalogue.Cmd.CommandText = requete_select;
                                clcatalogue.DataAdapter.SelectCommand = clcatalogue.Cmd;
                                // Fill returns the number of rows this query added to the shared
                                // table, not the table's total.
                                int nb_lignes_societe = clcatalogue.DataAdapter.Fill(dtSociete);

                                // No row means placeholder values, a journal row and a dialog
                                // asking for the working database to come first in the list, since
                                // row 0 of dtSociete names every backup file.
                                if (dtSociete == null || nb_lignes_societe <= 0)
                                {
                                    Ecrire_journal_UI(false, "Impossible de récupérer le soc_id dans la BD " + catalogue + ".");

                                    liste_soc_id.Add("-1");
                                    liste_soc_nom.Add("");
                                    liste_soc_raison.Add("");

                                    MessageBox.Show("Impossible de récupérer les informations de la société dans la BD " + catalogue + "." +
                                                        "  Merci de vous assurer que la base de données 'gestion_commerciale' (ou votre base de données de travail) soit située en 1er dans la liste des catalogues (voir 'Paramètres').",
                                                    "ATTENTION",
                                                    MessageBoxButtons.OK);
                                }
                                else
                                {
                                    // 1re ligne lue dans ce catalogue (la table garde celles des catalogues précédents)
                                    DataRow ligne_societe = dtSociete.Rows[dtSociete.Rows.Count - nb_lignes_societe];
                                    // The row used here is Rows.Count − nb_lignes_societe, the
                                    // first row this catalogue added. Example: 1 row from
                                    // catalogue 0, then 2 rows from catalogue 1 gives Count 3, and
                                    // index 3 − 2 = 1.
                                    liste_soc_id.Add(ligne_societe["soc_id"].ToString());
                                    liste_soc_nom.Add(ligne_societe["soc_nom_courant"].ToString());
                                    liste_soc_raison.Add(ligne_societe["soc_raison_sociale"].ToString());
                                }
                            }
                            catch (Exception)
                            {
                                MessageBox.Show("Impossible de récupérer le soc_id dans la BD " + catalogue + "." +
                                                    "  Merci de vous assurer que la base de données 'gestion_commerciale' (ou votre base de données de travail) soit située en 1er dans la liste des catalogues (voir 'Paramètres').",
                                                    "ATTENTION",
                                                    MessageBoxButtons.OK);

                                liste_soc_id.Add("-1");
                                liste_soc_nom.Add("");
                                liste_soc_raison.Add("");
                            }
                        }
                        else
                        {
                            // Placeholders keep the three lists aligned with the catalogue indices
                            // when there is no company fetch.
                            liste_soc_id.Add("-1");
                            liste_soc_nom.Add("");
                            liste_soc_raison.Add("");
                        }
                    }
                    catch (Exception)
                    {
                        // On a connection failure the error is recorded against this index and the
                        // placeholders are added, so later stages still find one entry per
                        // catalogue.
                        clcatalogue.Cmd.Connection.Close();

                        Ecrire_journal_UI(false, "Impossible de se connecter à la base de donnée " + catalogue + ". Sauvegarde annulée.");

                        string texte_erreur = "Impossible de se connecter à la base de donnée " + catalogue + ". Sauvegarde annulée.";

                        AjouterErreur(texte_erreur, Id_catalogue_en_cours);

                        liste_soc_id.Add("-1");
                        liste_soc_nom.Add("");
                        liste_soc_raison.Add("");

                        // continue skips the backup of this catalogue. No Sauvegarde_Resync is
                        // posted for it, so only the journal row and the stored error report it.
                        continue;
                    }
                    finally
                    {
                        clcatalogue.Cmd.Connection.Close();
                    }
                    #region backup BDD
                    string mPhysical_Path = string.Empty;
                    pbdd_NomSauvegarde = string.Empty;

                    // The file name is built only when database backup is enabled; otherwise
                    // pbdd_NomSauvegarde stays empty.
                    if (Form_param.sauvegarde_bdd)
                    {
                        // Date and time come from the current culture's short formats, with "/"
                        // and ":" replaced by "_". Under a dd/MM/yyyy culture this gives
                        // dd_MM_yyyy_HH_mm, and Ftp_supprimer_ancienne_version reads the
                        // dd_MM_yyyy part back when it cleans up old files.
                        string descriptif = (!String.IsNullOrEmpty(DateTime.Now.ToShortDateString().Replace("/", "_")) ? DateTime.Now.ToShortDateString().Replace("/", "_") : "") + "_" +
                                                    (!String.IsNullOrEmpty(DateTime.Now.ToShortTimeString().Replace(":", "_")) ? DateTime.Now.ToShortTimeString().Replace(":", "_") : "");

                        // Le nom du fichier a sauvegarder     sauv_NOMSOCIETE_xxxxxxxxxxxxxx
                        // SAUVEGARDE CHOISIE : sauvegarde_catalogue = TRUE
                        // ET LE CHAMP CATALOGUE N EST PAS VIDE ALORS

                        if (catalogue.Trim().Length > 0)
                        {
                            // The pattern is
                            // sauv_<soc_id>_<soc_nom_courant>_<catalogue>_<date>_<time>, with each
                            // company part left out when empty. Example: soc_id 12, name "Nom
                            // Court", catalogue gc gives sauv_12_Nom_Court_gc_dd_MM_yyyy_HH_mm
                            // after the space replacement below.
                            if (dtSociete != null && dtSociete.Rows.Count > 0)
                            {
                                pbdd_NomSauvegarde = "sauv_";
                                pbdd_NomSauvegarde += !string.IsNullOrEmpty(dtSociete.Rows[0]["soc_id"].ToString()) ? dtSociete.Rows[0]["soc_id"].ToString().Trim() + "_" : "";
                                pbdd_NomSauvegarde += !string.IsNullOrEmpty(dtSociete.Rows[0]["soc_nom_courant"].ToString()) ? dtSociete.Rows[0]["soc_nom_courant"].ToString() + "_" : "";
                                pbdd_NomSauvegarde += catalogue.Trim() + "_" + descriptif;
                            }
                            else
                            {
                                pbdd_NomSauvegarde = "sauv_";
                                pbdd_NomSauvegarde += catalogue.Trim() + "_" + descriptif;
                            }

                            // Spaces, including those inside the company name, become underscores,
                            // so the name contains no blanks on disk or on the server.
                            pbdd_NomSauvegarde = pbdd_NomSauvegarde.Trim().Replace(" ", "_");
                        }

                        // ".bak" is the base of the later suffixes: compression writes <name>.gz
                        // and encryption writes <name>.gz.cr.
                        pbdd_NomSauvegarde += ".bak";
                    }

                    // All intermediate files of the run go to the temp folder.
                    mPhysical_Path = folder_temp_path;

                    bool mbdd_RetourBackup = false;
                    bool mbdd_RetourCompression = false;
                    bool mbdd_RetourCryptage = false;
                    string mbdd_RetourFtp_upload = "";
                    string mbdd_RetourCopie_locale = "";

                    SetLabel("Récupération des données...");

                    if (Form_param.sauvegarde_bdd == true)
                    {
                        Log_BraleZo.Instance.Log_new_rubrique();
                        Log_BraleZo.Instance.Log("[Sauvegarde][BDD][Backup] Récupération de la base de donnée :" + catalogue);

                        SetLabel("Récupération de la base de donnée : " + catalogue);

                        // The database is backed up to mPhysical_Path + pbdd_NomSauvegarde. When
                        // this fails, ClassBD.MessageErreur gives the text stored against this
                        // catalogue below.
                        if (ClassBD.BackupBD_sauv_Bd(Form_param.bdd_serveur, catalogue, Form_param.bdd_instance, mPhysical_Path, pbdd_NomSauvegarde))
                        {
                            mbdd_RetourBackup = true;

                            Log_BraleZo.Instance.Log("[Sauvegarde][BDD][Backup] Récupération réussi");

                            Log_BraleZo.Instance.Log_new_rubrique();
                            SetLabel("Compression de la base de donnée : " + catalogue);

                            // Each later stage also tests sauvegarde_en_cours. A cancel between
                            // stages stops the chain here and leaves the remaining result flags
                            // false.
                            if (sauvegarde_en_cours && Compression.CompressFile(mPhysical_Path, mPhysical_Path, pbdd_NomSauvegarde)) // modif 2020/03/02 ajout verif sauvegarde en cours
                            {
                                Log_BraleZo.Instance.Log("[Sauvegarde][BDD][Compression] Compression réussie, fichier généré : " + pbdd_NomSauvegarde + ".gz");
                                mbdd_RetourCompression = true;

                                SetLabel("Cryptage de la base de donnée : " + catalogue);

                                Log_BraleZo.Instance.Log_new_rubrique();

                                // The encrypted output is the .gz path plus ".cr".
                                // folder_temp_path already ends in a backslash, so the path
                                // contains a doubled separator.
                                if (sauvegarde_en_cours && Securite.F_EncryptFile(mPhysical_Path + "\\" + pbdd_NomSauvegarde + ".gz", mPhysical_Path + "\\" + pbdd_NomSauvegarde + ".gz.cr"))  // modif 2020/03/02 ajout verif sauvegarde en cours
                                {
                                    mbdd_RetourCryptage = true;
                                    Log_BraleZo.Instance.Log("[Sauvegarde][BDD][Cryptage] Cryptage réussi Fichier généré : " + pbdd_NomSauvegarde + ".gz.cr");
                                }
                                else
                                {
                                    mbdd_RetourCryptage = false;
                                    Log_BraleZo.Instance.Log("[Sauvegarde][BDD][Cryptage] Echec du cryptage");
                                }
                            }
                            else
                            {
                                Log_BraleZo.Instance.Log("[Sauvegarde][BDD][Compression] Echec compression");
                            }
                        }
                        else
                        {
                            // Récupération Erreur 
                            string mErreur = ClassBD.MessageErreur;

                            // The backup error replaces the empty placeholder for this catalogue,
                            // so Sauvegarde_Resync and the status report see it.
                            AjouterErreur(mErreur, Id_catalogue_en_cours);

                            Log_BraleZo.Instance.Log("[Sauvegarde][BDD][Backup] Echec de la sauvegarde de la bd: " + mErreur);
                        }
                    }

                    // Upload and local copy happen only when backup, compression and encryption
                    // all succeeded. Otherwise Sauvegarde_Resync reports the first stage that
                    // failed.
                    if ((Form_param.sauvegarde_bdd == true) &&
                        (mbdd_RetourBackup == true) &&
                        (mbdd_RetourCompression == true) &&
                        (mbdd_RetourCryptage == true))
                    {
                        if (Form_param.sauvegarde_ftp == true)
                        {
                            // has_internet starts as the running flag, so a cancelled run skips
                            // the connectivity probe and is treated as having no connection.
                            bool has_internet = sauvegarde_en_cours;

                            if (sauvegarde_en_cours)
                            {
                                has_internet = await IsConnectedToInternet();
                            }

                            if (has_internet == true)
                            {
                                SetLabel("Upload FTP de la base de donnée : " + catalogue);

                                // The suffix is appended so the variable names the encrypted file
                                // <name>.bak.gz.cr, the file the encryption step produced.
                                if (!pbdd_NomSauvegarde.ToLower().EndsWith(".gz.cr"))
                                {
                                    pbdd_NomSauvegarde += ".gz.cr";
                                }

                                if (sauvegarde_en_cours)
                                {
                                    // The result is "OK" or an error text, which Sauvegarde_Resync
                                    // compares with "OK".
                                    mbdd_RetourFtp_upload = Ftp_Upload(pbdd_NomSauvegarde, Form_param.sousrep);
                                }

                                if (sauvegarde_en_cours)
                                {
                                    // Old server copies are cleaned up after each successful
                                    // upload attempt, within the same subfolder.
                                    Ftp_supprimer_ancienne_version(Form_param.sousrep);
                                }
                            }
                            else
                            {
                                mbdd_RetourFtp_upload = "Pas de connexion Internet";
                            }
                        }
                        else
                        {
                            mbdd_RetourFtp_upload = "Le paramètre 'Sauvegarde FTP' n'est pas activé.";
                        }

                        // The local copy runs after the FTP upload because Copier_fichier moves
                        // the file out of the temp folder, and the upload reads it from there.
                        if (sauvegarde_en_cours && Form_param.sauvegarde_local == true)
                        {
                            SetLabel("Copie locale de la base de donnée : " + catalogue);
                            // Returns "OK" or an error text, which is reported by
                            // Sauvegarde_Resync.
                            mbdd_RetourCopie_locale = Copier_fichier(mPhysical_Path, Form_param.path, pbdd_NomSauvegarde);

                            Supprimer_ancienne_sauvegarde_local();
                        }
                    }

                    #region Resync
                    // On ne peut ne pas rentrer dans les conditions. On appel la méthode Sauvegarde_Resync avec
                    // les variables retournées/initilisées.
                    BeginInvoke(new MyDelegate(Sauvegarde_Resync), new object[] { i, catalogue, pbdd_NomSauvegarde,
                    mbdd_RetourBackup, mbdd_RetourCompression, mbdd_RetourCryptage,
                    mbdd_RetourFtp_upload, mbdd_RetourCopie_locale});
                    #endregion
                    #endregion
                }

                // Reset before the folder stage, whose errors are therefore filed under index 0.
                Id_catalogue_en_cours = 0;

                #region backup_dossier
                #region Variables
                bool mdossier_RetourCompression = false;
                bool mdossier_RetourCryptage = false;
                string mdossier_RetourFtp_upload = "";
                string mdossier_RetourCopie_locale = "";
                
                // The folder backup name starts as "sauv_". Without a folder name it stays
                // "sauv_", because the block below is skipped.
                string pdossier_NomSauvegarde = "sauv_";
                string descriptif_dossier = (!String.IsNullOrEmpty(DateTime.Now.ToShortDateString().Replace("/", "_")) ? DateTime.Now.ToShortDateString().Replace("/", "_") : "") + "_" +
                                                (!String.IsNullOrEmpty(DateTime.Now.ToShortTimeString().Replace(":", "_")) ? DateTime.Now.ToShortTimeString().Replace(":", "_") : "");
                

                // The folder file name follows the catalogue pattern, with dossier_nomSauv in
                // place of the catalogue name and with the same company prefix from row 0 of
                // dtSociete.
                if (Form_param.sauvegarde_dossier && Form_param.dossier_nomSauv.Trim().Length > 0)
                {
                    if (dtSociete != null && dtSociete.Rows.Count > 0)
                    {        
                        pdossier_NomSauvegarde += !string.IsNullOrEmpty(dtSociete.Rows[0]["soc_id"].ToString()) ? dtSociete.Rows[0]["soc_id"].ToString().Trim() + "_" : "";
                        pdossier_NomSauvegarde += !string.IsNullOrEmpty(dtSociete.Rows[0]["soc_nom_courant"].ToString()) ? dtSociete.Rows[0]["soc_nom_courant"].ToString().Trim().Replace(" ","_") + "_" : "";
                        pdossier_NomSauvegarde += Form_param.dossier_nomSauv?.Trim() + "_" + descriptif_dossier;
                    }
                    else
                    {
                        pdossier_NomSauvegarde += Form_param.dossier_nomSauv?.Trim() + "_" + descriptif_dossier;
                    }

                    // Any spaces left, for example inside dossier_nomSauv, become underscores.
                    pdossier_NomSauvegarde = pdossier_NomSauvegarde.Trim().Replace(" ", "_");
                }
                #endregion

                // The folder stage runs only when it is enabled and the run has not been
                // cancelled.
                if (sauvegarde_en_cours && Form_param.sauvegarde_dossier)
                {
                    Log_BraleZo.Instance.Log_new_rubrique();
                    Log_BraleZo.Instance.Log("[Sauvegarde][Dossier] Sauvegarde du dossier :" + Form_param.chemin_dossier);

                    SetLabel("Compression du dossier : " + Form_param.chemin_dossier);

                    // Compression via SharpZipLib
                    if (sauvegarde_en_cours && Compression.CreateSample(Form_param.chemin_dossier, folder_temp_path, pdossier_NomSauvegarde))
                    {
                        // CreateSample wrote <name>.gz into folder_temp_path, the same suffix
                        // scheme the database files use, so encryption and upload handle both the
                        // same way.
                        Log_BraleZo.Instance.Log("[Sauvegarde][Dossier][Compression]  Compression dossier réussie Fichier généré : " + pdossier_NomSauvegarde + ".gz");
                        mdossier_RetourCompression = true;

                        SetLabel("Cryptage du dossier : " + Form_param.chemin_dossier);

                        Log_BraleZo.Instance.Log_new_rubrique();
                        // Encryption reads <name>.gz and writes <name>.gz.cr beside it.
                        if (sauvegarde_en_cours && Securite.F_EncryptFile(folder_temp_path + "\\" + pdossier_NomSauvegarde + ".gz", folder_temp_path + "\\" + pdossier_NomSauvegarde + ".gz.cr"))
                        {
                            mdossier_RetourCryptage = true;
                            Log_BraleZo.Instance.Log("[Sauvegarde][Dossier][Cryptage] Cryptage dossier réussi Fichier généré : " + pdossier_NomSauvegarde + ".gz.cr");
                        }
                        else
                        {
                            mdossier_RetourCryptage = false;
                            Log_BraleZo.Instance.Log("[Sauvegarde][Dossier][Cryptage] Echec du cryptage");
                        }
                    }
                    else
                    {
                        Log_BraleZo.Instance.Log("[Sauvegarde][Dossier][Compression] Echec compression");
                    }
                }

                // As for databases, upload and local copy need both compression and encryption to
                // have succeeded.
                if (Form_param.sauvegarde_dossier &&
                    mdossier_RetourCompression &&
                    mdossier_RetourCryptage)
                {
                    if (Form_param.sauvegarde_ftp)
                    {
                        // A cancelled run skips the probe and is treated as having no connection.
                        bool has_internet = sauvegarde_en_cours;

                        if (sauvegarde_en_cours)
                        {
                            has_internet = await IsConnectedToInternet();
                        }

                        if (has_internet)
                        {
                            SetLabel("Upload FTP du dossier : " + Form_param.chemin_dossier);

                            if (!pdossier_NomSauvegarde.ToLower().EndsWith(".gz.cr"))
                            {
                                // Upload and local copy then use the encrypted file's name.
                                pdossier_NomSauvegarde += ".gz.cr";
                            }

                            if (sauvegarde_en_cours)
                            {
                                mdossier_RetourFtp_upload = Ftp_Upload(pdossier_NomSauvegarde, Form_param.sousrep);
                            }

                            Ftp_supprimer_ancienne_version(Form_param.sousrep);
                        }
                        else
                        {
                            mdossier_RetourFtp_upload = "Pas de connexion Internet";
                        }
                    }

                    if (sauvegarde_en_cours && Form_param.sauvegarde_local)
                    {
                        SetLabel("Copie locale du dossier : " + Form_param.chemin_dossier);
                        // The encrypted folder archive is moved out of the temp folder into
                        // Form_param.path.
                        mdossier_RetourCopie_locale = Copier_fichier(folder_temp_path, Form_param.path, pdossier_NomSauvegarde);

                        Supprimer_ancienne_sauvegarde_local();
                    }
                }


                #region Resync
                // Folder results are posted only when folder backup is enabled. Archive results
                // below are always posted, and SauvegardeArchive_Resync decides whether to report
                // them.
                if (Form_param.sauvegarde_dossier)
                {
                    // On ne peut ne pas rentrer dans les conditions. On appel la méthode Sauvegarde_Resync avec
                    // les variables retournées/initilisées.
                    BeginInvoke(new MyDelegateDossier(SauvegardeDossier_Resync), new object[] { mdossier_RetourCompression,
                                                                     mdossier_RetourCryptage,
                                                                     mdossier_RetourFtp_upload,
                                                                     mdossier_RetourCopie_locale});
                }
                #endregion

                #endregion

                #region  Replication Dossier archives
                // Replication arborescence du dossier archive
                string retour_sauv_archive = "";
                // Replication is skipped after a cancel, and then retour_sauv_archive stays empty.
                if (sauvegarde_en_cours)
                {
                    retour_sauv_archive = Replication_Dossier_Archive();
                }

                #region Resync
                // Posted even when replication did not run. The handler reports a result only when
                // sauvegarde_archive is true.
                BeginInvoke(new MyDelegateArchive(SauvegardeArchive_Resync), new object[] { retour_sauv_archive });
                #endregion
                #endregion

                // Fin de la sauvegarde
                try
                {
                    Log_BraleZo.Instance.Log("[Sauvegarde] Sauvegarde complète terminée");

                    // The log instance is disposed before its file is uploaded below.
                    Log_BraleZo.Instance.Dispose();

                    if (Form_param.sauvegarde_ftp)
                    {
                        Log_BraleZo.SuppressionLignesObsoletes();

                        string mJournalLog_RetourFtp_Upload = "";

                        SetLabel("Upload du journal des logs");

                        bool has_internet = sauvegarde_en_cours;

                        if (sauvegarde_en_cours)
                        {
                            has_internet = await IsConnectedToInternet();
                        }

                        if (has_internet)
                        {
                            SetLabel("Upload FTP du journal des logs");

                            string mLocal_File = Log_BraleZo.logFilePath;

                            // With fichier_dans_folder_temp false, logFilePath is used as the
                            // local path as it is. With ecrire_dans_journal false, the upload does
                            // not write to the log file being sent.
                            mJournalLog_RetourFtp_Upload = Ftp_Upload(mLocal_File, Form_param.sousrep, false, false);
                        }
                        else
                        {
                            mJournalLog_RetourFtp_Upload = "Pas de connexion Internet";
                        }

                        #region Resync
                        // The log upload result is reported through its own Resync method, which
                        // reuses the MyDelegateArchive signature.
                        BeginInvoke(new MyDelegateArchive(SauvegardeJournal_Resync), new object[] { mJournalLog_RetourFtp_Upload });
                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                }

            }
            catch (Exception ex)
            {
                // Any error not handled by a stage ends the run here. OnCompleted still runs
                // afterwards through the finally of the thread lambda.
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "Erreur lors de la sauvegarde");
            }
            finally
            {
                // The flag is cleared in every case, so the next button press or tick can start a
                // new run.
                sauvegarde_en_cours = false;
            }
        }

        /// <summary>
        /// Méthode qui reprend sur le thread UI les résultats de la sauvegarde d'un catalogue
        /// (valeurs retournées par la sauvegarde asynchrone).
        /// </summary>
        private void Sauvegarde_Resync(int id_catalogue, string catalogue, string pbdd_NomSauvegarde,
                                    bool pBackupOK, bool pCompressionOK, bool pCryptageOK,
                                    string pbdd_Ftp_upload, string pbdd_copie_locale)
        {
            try
            {
                // Reports only the first failed stage, in the order backup, compression,
                // encryption. Upload and local copy are reported only when all three passed. Every
                // failure line is also collected into one alert message.
                string mAlert_Message_Erreur = string.Empty;
                if (Form_param.sauvegarde_bdd == true)
                {
                    // A cancelled run writes a single cancellation row for the catalogue and
                    // reports nothing else.
                    if (sauvegarde_annulee)
                    {
                        Ecrire_journal_UI(false, "Annulation de la sauvegarde de la BD '" + catalogue + "') par l'utilisateur");
                        return;
                    }

                    // backup
                    if (pBackupOK == false)
                    {
                        // An empty stored message means the backup call failed without leaving any
                        // text, so a generic message is recorded. Otherwise the stored text, for
                        // example ClassBD.MessageErreur, is shown as it is and not stored again.
                        if (string.IsNullOrEmpty(RecupErreur_Catalogue_en_cours(id_catalogue)))
                        {
                            Ecrire_journal_UI(pBackupOK, "Base de donnée " + catalogue + " Echec de la récupération des données");
                            mAlert_Message_Erreur += "\n" + " -> Base de donnée " + catalogue + " Echec de la récupération des données\n" +
                                                            " Vérifier le nom du catalogue";

                            string texte_erreur = "Base de donnée " + catalogue + " Echec de la récupération des données";

                            AjouterErreur(texte_erreur, id_catalogue);
                        }
                        else
                        {
                            // The text is read again under the lock, because the worker may still
                            // be adding errors for later catalogues.
                            string erreur_retour = RecupErreur_Catalogue_en_cours(id_catalogue);

                            Ecrire_journal_UI(pBackupOK, erreur_retour);
                            mAlert_Message_Erreur += "\n" + " -> " + erreur_retour;
                        }
                    }

                    // Compression
                    else if (pCompressionOK == false)
                    {
                        // The compression and encryption failures are recorded here, on the UI
                        // thread, because the worker only logs them.
                        Ecrire_journal_UI(pCompressionOK, "Base de donnée " + catalogue + " Echec de la compression des données");
                        mAlert_Message_Erreur += "\n" + " -> Base de donnée " + catalogue + " Echec de la compression des données";

                        string texte_erreur = "Base de donnée " + catalogue + " Echec de la compression des données";

                        AjouterErreur(texte_erreur, id_catalogue);
                    }

                    // Crypter
                    else if (pCryptageOK == false)
                    {
                        Ecrire_journal_UI(pCryptageOK, "Base de donnée " + catalogue + " Echec du cryptage des données");
                        mAlert_Message_Erreur += "\n" + " -> Base de donnée " + catalogue + "Echec du cryptage des données";

                        string texte_erreur = "Base de donnée " + catalogue + " Echec du cryptage des données";

                        AjouterErreur(texte_erreur, id_catalogue);
                    }
                    else
                    {
                        // Ftp Upload
                        if (Form_param.sauvegarde_ftp)
                        {
                            // upload OK
                            if (pbdd_Ftp_upload == "OK")
                            {
                                // "OK" is the exact success value returned by Ftp_Upload; any
                                // other text, including an empty string, counts as a failure.
                                Ecrire_journal_UI(true, "Base de donnée " + catalogue + " Upload  réussie ");
                            }
                            else
                            {
                                Ecrire_journal_UI(false, pbdd_Ftp_upload);
                                SetInfoBulle("Base de donnée " + catalogue + "  transfert FTP: " + pbdd_Ftp_upload);
                                mAlert_Message_Erreur += "\n" + " -> Base de donnée " + catalogue + " transfert FTP: " + pbdd_Ftp_upload;

                                string texte_erreur = "Base de donnée " + catalogue + " transfert FTP: " + pbdd_Ftp_upload;

                                AjouterErreur(texte_erreur, id_catalogue);
                            }
                        }

                        // copie locale
                        if (Form_param.sauvegarde_local)
                        {
                            // Copier_fichier returns "OK" only after a successful move. An empty
                            // string means the move was never reached.
                            if (pbdd_copie_locale == "OK")
                            {
                                Ecrire_journal_UI(true, "Base de donnée " + catalogue + " copie locale réussi ");
                            }
                            else
                            {
                                Ecrire_journal_UI(false, pbdd_copie_locale);
                                SetInfoBulle("Base de donnée " + catalogue + "  copie locale : " + pbdd_copie_locale);
                                mAlert_Message_Erreur += "\n" + " -> Base de donnée " + catalogue + " copie locale : " + pbdd_copie_locale;

                                string texte_erreur = "Base de donnée " + catalogue + " copie locale : " + pbdd_copie_locale;

                                AjouterErreur(texte_erreur, id_catalogue);
                            }
                        }
                    }
                }

                // One alert window per catalogue that had at least one failure, listing its lines.
                if (!String.IsNullOrEmpty(mAlert_Message_Erreur))
                {
                    Set_Alert_Message(mAlert_Message_Erreur);
                }
            }

            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
        }
        /// <summary>
        /// Same reporting rules as Sauvegarde_Resync, applied to the folder backup. Errors are
        /// filed under Id_catalogue_en_cours, which is 0 after the catalogue loop, so they replace
        /// catalogue 0's entry and later appear in that catalogue's status report.
        /// </summary>
        private void SauvegardeDossier_Resync(bool dossier_RetourCompression, bool dossier_RetourCryptage, string dossier_RetourFtp_upload, string dossier_RetourCopie_locale)
        {
            try
            {
                string mAlert_Message_Erreur = string.Empty;

                // Nothing is reported when folder backup is disabled, even though the call is only
                // posted when it is enabled.
                if (Form_param.sauvegarde_dossier == true)
                {
                    if (sauvegarde_annulee)
                    {
                        Ecrire_journal_UI(false, "Annulation de la sauvegarde du dossier '" + Form_param.dossier_nomSauv + "' par l'utilisateur");
                        return;
                    }

                    // Compression
                    if (dossier_RetourCompression == false)
                    {
                        Ecrire_journal_UI(dossier_RetourCompression, "Echec de la compression des données");
                        mAlert_Message_Erreur += "\n" + " -> Dossier " + Form_param.dossier_nomSauv + " Echec de la compression des données";

                        string texte_erreur = "Dossier " + Form_param.dossier_nomSauv + " Echec de la compression des données";

                        // This replaces the current text stored for index 0, so only the last
                        // folder failure is kept.
                        AjouterErreur(texte_erreur, Id_catalogue_en_cours);
                    }

                    // Crypter
                    else if (dossier_RetourCryptage == false)
                    {
                        Ecrire_journal_UI(dossier_RetourCryptage, "Echec du cryptage des données");
                        mAlert_Message_Erreur += "\n" + " -> Dossier " + Form_param.dossier_nomSauv + " Echec du cryptage des données";

                        string texte_erreur = "Dossier " + Form_param.dossier_nomSauv + " Echec du cryptage des données";

                        AjouterErreur(texte_erreur, Id_catalogue_en_cours);
                    }
                    else
                    {
                        // Ftp Upload
                        if (Form_param.sauvegarde_ftp)
                        {
                            // upload OK
                            if (dossier_RetourFtp_upload == "OK")
                            {
                                Ecrire_journal_UI(true, "Dossier " + Form_param.dossier_nomSauv + " upload réussi");
                            }
                            else
                            {
                                Ecrire_journal_UI(false, dossier_RetourFtp_upload);
                                SetInfoBulle("Dossier " + Form_param.dossier_nomSauv + " transfert FTP: " + dossier_RetourFtp_upload);
                                mAlert_Message_Erreur += "\n" + " -> Dossier " + Form_param.dossier_nomSauv + " transfert FTP: " + dossier_RetourFtp_upload;

                                string texte_erreur = "Dossier " + Form_param.dossier_nomSauv + " transfert FTP: " + dossier_RetourFtp_upload;

                                AjouterErreur(texte_erreur, Id_catalogue_en_cours);
                            }
                        }

                        // copie locale
                        if (Form_param.sauvegarde_local)
                        {
                            if (dossier_RetourCopie_locale == "OK")
                            {
                                Ecrire_journal_UI(true, "Dossier " + Form_param.dossier_nomSauv + " copie locale réussi ");
                            }
                            else
                            {
                                Ecrire_journal_UI(false, dossier_RetourCopie_locale);
                                SetInfoBulle("Dossier " + Form_param.dossier_nomSauv + " copie locale : " + dossier_RetourCopie_locale);
                                mAlert_Message_Erreur += "\n" + " -> Dossier " + Form_param.dossier_nomSauv + " copie locale : " + dossier_RetourCopie_locale;

                                string texte_erreur = "Dossier " + Form_param.dossier_nomSauv + " copie locale : " + dossier_RetourCopie_locale;

                                AjouterErreur(texte_erreur, Id_catalogue_en_cours);
                            }
                        }
                    }
                }


                if (!String.IsNullOrEmpty(mAlert_Message_Erreur))
                {
                    Set_Alert_Message(mAlert_Message_Erreur);
                }
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
        }

        /// <summary>
        /// Replication_Dossier_Archive returns "OK", an error text, or an empty string when it did
        /// not run. A result is reported only while sauvegarde_archive is true, which means
        /// replication ran in this run or in an earlier one.
        /// </summary>
        private void SauvegardeArchive_Resync(string retour_sauv_archive)
        {
            try
            {
                string mAlert_Message_Erreur = string.Empty;

                // A cancel suppresses the archive report entirely.
                if (sauvegarde_annulee)
                {
                    Ecrire_journal_UI(false, "Annulation de la sauvegarde des archives par l'utilisateur");
                    return;
                }

                // Dossier archive
                if (sauvegarde_archive == true)
                {
                    // Anything other than "OK", including an empty string, is reported as a
                    // replication error.
                    if (retour_sauv_archive == "OK")
                    {
                        Ecrire_journal_UI(true, "Dossier /archives à jour sur le cloud");
                    }
                    else
                    {
                        Ecrire_journal_UI(false, "Erreur réplication dossier archive   :" + retour_sauv_archive);
                        SetInfoBulle("Erreur réplication dossier archive :" + retour_sauv_archive);
                        mAlert_Message_Erreur += "\n" + " -> Erreur réplication dossier archive :" + retour_sauv_archive;

                        string texte_erreur = "Erreur réplication dossier archive   :" + retour_sauv_archive;

                        AjouterErreur(texte_erreur, Id_catalogue_en_cours);
                    }
                }

                if (!String.IsNullOrEmpty(mAlert_Message_Erreur))
                {
                    Set_Alert_Message(mAlert_Message_Erreur);
                }
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
        }

        /// <summary>
        /// A failure here adds an alert but no entry in the error list, so the status sent by
        /// EnvoyerDonneesBraleZo does not reflect it.
        /// </summary>
        private void SauvegardeJournal_Resync(string mJournalLog_RetourFtp_Upload)
        {
            try
            {
                string mAlert_Message_Erreur = string.Empty;

                if (sauvegarde_annulee)
                {
                    Ecrire_journal_UI(false, "Annulation de la sauvegarde du journal des logs par l'utilisateur");
                    return;
                }

                // Journal des logs
                if (mJournalLog_RetourFtp_Upload == "OK")
                {
                    // Success depends only on the exact "OK" returned by Ftp_Upload for the log
                    // file.
                    Ecrire_journal_UI(true, "Journal des logs à jour sur le cloud");
                }
                else
                {
                    // The journal row carries a generic text; the detailed upload message goes
                    // only into the alert.
                    Ecrire_journal_UI(false, "Erreur Journal des logs");
                    mAlert_Message_Erreur += "\n" + " -> Erreur Journal des logs " + mJournalLog_RetourFtp_Upload;
                }

                if (!String.IsNullOrEmpty(mAlert_Message_Erreur))
                {
                    Set_Alert_Message(mAlert_Message_Erreur);
                }
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
        }

        #endregion

        #region bdd_donnee_images/ATOUT

        // Verifie si une base de donnée existe
        private bool Verifie_bdd_donnees_images_Exist()
        {
            // The catalogue is considered to exist when a connection to Form_param.bdd_catalog_sec
            // opens. An empty setting returns false without trying to connect.
            string mDonnees_Images = Form_param.bdd_catalog_sec;
            if (String.IsNullOrEmpty(mDonnees_Images))
            {
                Log_BraleZo.Instance.Log("[Sauvegarde][Catalogue Secondaire][Vérification] Aucun catalogue secondaire renseigné");
                return false;
            }
            Log_BraleZo.Instance.Log_new_rubrique();
            bool isOK = false;
            const string mssql = "sql";
            var mCL = new ClassBD(mssql, mDonnees_Images, Form_param.bdd_serveur, Form_param.bdd_instance);

            try
            {
                // Any exception on Open counts as the catalogue not existing; the finally closes
                // the connection either way.
                mCL.Cmd.Connection.Open();
                isOK = true;
                Log_BraleZo.Instance.Log("[Sauvegarde][Catalogue Secondaire][Vérification] Base de donnée trouvée :" + Form_param.bdd_catalog_sec);
            }
            catch (Exception)
            {
                Log_BraleZo.Instance.Log("[Sauvegarde][Catalogue Secondaire][Vérification] Base de donnée " + Form_param.bdd_catalog_sec + " inexistante...non traitée");
            }
            finally
            {
                mCL.Cmd.Connection.Close();
            }

            return isOK;
        }

        #endregion

        #region BraleZo

        /// <summary>
        /// Posts one JSON status record per catalogue to the URL found in the app setting
        /// lien_api_sauvegarde. Each record is built from that catalogue's stored error and company
        /// fields. The loop relies on the catalogue loop having added exactly one company entry per
        /// catalogue, so that index i matches in all the lists.
        /// </summary>
        private async void EnvoyerDonneesBraleZo()
        {
            try
            {
                // Nothing is sent after a cancel.
                if (sauvegarde_annulee)
                {
                    return;
                }

                // liste_catalogue is the list loaded by the run that has just finished.
                for (int i = 0; i < liste_catalogue.Count; i++)
                {
                    string mess_erreur = RecupErreur_Catalogue_en_cours(i);
                    // pb_details is true when the stored message is null or empty, meaning no
                    // error. It then gives Dcs_ok "O" and an empty Dcs_erreur.
                    bool pb_details = string.IsNullOrEmpty(mess_erreur);
                    string mSociete_soc_id = liste_soc_id[i];
                    string mSociete_nomCourant = liste_soc_nom[i];
                    string mSociete_raison = liste_soc_raison[i];

                    // "-1" falls back to the first non-null entry of each list. The entries are
                    // never null, so this is always index 0, which can itself be "-1".
                    if (mSociete_soc_id == "-1") // -1 renvoi si aucune société trouvée.
                    {
                        mSociete_soc_id = liste_soc_id.FirstOrDefault(ligne => ligne != null);
                        mSociete_nomCourant = liste_soc_nom.FirstOrDefault(ligne => ligne != null);
                        mSociete_raison = liste_soc_raison.FirstOrDefault(ligne => ligne != null);
                    }

                    // An exact donnees_images catalogue with no error sends nothing. With an error
                    // it is reported like any other catalogue.
                    bool mIs_donnees_images = liste_catalogue[i].Nom.ToLowerInvariant() == "donnees_images";
                    if (mIs_donnees_images == true && string.IsNullOrEmpty(mess_erreur))
                    {
                        continue;
                    }

                    // "-1" parses, so -1 can reach the record. A value that does not parse as a
                    // short stops the whole loop with a dialog, and later catalogues are not sent.
                    if (!short.TryParse(mSociete_soc_id, out short soc_id))
                    {
                        MessageBox.Show("Impossible de récupérer l'ID de la société", "Erreur de données", MessageBoxButtons.OK);
                        return;
                    }

                    // Dcs_ok is "O" or "N". The error is cut to 100 characters; for example, a
                    // 150-character message keeps characters 0 to 99.
                    Donnees_cli_sauvegarde cli_sauvegarde = new Donnees_cli_sauvegarde
                    {
                        Dcs_soc_id = soc_id,
                        Dcs_date = DateTime.Now,
                        Dcs_ok = pb_details ? "O" : "N",
                        Dcs_erreur = pb_details ? "" : (mess_erreur.Length > 100 ? mess_erreur.Substring(0, 100) : mess_erreur),
                        Dcs_soc_nom = mSociete_nomCourant,
                        Dcs_soc_raison = mSociete_raison,
                        Dcs_version = NumeroVersionAssembly(),
                    };

                    // Records for an unknown company also carry the FTP login. It is appended
                    // after the cut, so Dcs_erreur can be longer than 100 characters here.
                    if (soc_id == -1)
                    {
                        cli_sauvegarde.Dcs_erreur = cli_sauvegarde.Dcs_erreur + " [Login FTP: " + Form_param.login +  "]";
                    }

                    // Envoi des donnees
                    HttpClient_BraleZo httpClient = new HttpClient_BraleZo();
                    // One client per record, with a 60 s limit for each POST.
                    httpClient.Timeout = new TimeSpan(0, 0, 60); // 60 secondes maxi

                    try
                    {
                        HttpContent content = new StringContent(JsonConvert.SerializeObject(cli_sauvegarde), Encoding.UTF8, "application/json");

                        // The endpoint is read from the application's configuration file on every
                        // iteration.
                        var lien = System.Configuration.ConfigurationManager.AppSettings["lien_api_sauvegarde"];
                        HttpResponseMessage response = await httpClient.PostAsync(lien, content);
                        if (!response.IsSuccessStatusCode)
                        {
                            MessageBox.Show("Une erreur est survenue lors de l'envoi des informations de sauvegarde vers le serveur.\n" + response.ReasonPhrase);
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Une erreur est survenue lors de l'envoi des informations de sauvegarde vers le serveur.\n" + e.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                    }
                    finally
                    {
                        // The client is disposed after each record, whether or not the post
                        // succeeded.
                        httpClient.Dispose();
                    }
                }
            }
            catch(Exception)
            {
                // Any exception outside the per-record try ends the loop and writes only a generic
                // log line.
                Log_BraleZo.Instance.Log("[Envoyer données][Sauvegarde OK ou KO]");
            }

            
        }

        /// <summary>
        /// Procédure qui renvoi le numéro de version de l'assembly en cours afin de sauvegarder sur le serveur.
        /// </summary>
        private short NumeroVersionAssembly()
        {
            // Returns the last part of the entry assembly's version as a short; for a version
            // a.b.c.27 it returns 27. It returns -1 when that part does not fit in a short (above
            // 32767) or when reading the version throws.
            try
            {
                string[] info = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString().Split('.');
                if (info.Length > 0)
                {
                    // TryParse on the last part; Length is at least 1 for any string Split
                    // returns.
                    if(short.TryParse(info[info.Length-1], out short version))
                    {
                        return version;
                    }
                }
                return -1; 
            }
            catch (Exception e)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(e.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                return -1;
            }
        }

        #endregion BraleZo

        /// <summary>
        /// Keeps at most one message per catalogue index. It replaces the first entry with that
        /// index or appends one if there is none, so the last error recorded for a catalogue wins.
        /// Both the worker and the UI thread call it, which is why the lock is used.
        /// </summary>
        private void AjouterErreur(string texte_erreur, int id_catalogue_en_cours)
        {
            try
            {
                lock (verrou_erreurs)
                {
                    // FirstOrDefault returns null when no tuple has this index, for example for
                    // index 0 before the loop has started.
                    Tuple<string, int> tuple_existant = liste_erreur_lors_de_la_sauvegarde.FirstOrDefault(x => x.Item2 == id_catalogue_en_cours);

                    if (tuple_existant != null)
                    {
                        var id_tuple = liste_erreur_lors_de_la_sauvegarde.IndexOf(tuple_existant);

                        liste_erreur_lors_de_la_sauvegarde[id_tuple] = new Tuple<string, int>(texte_erreur, id_catalogue_en_cours);
                    }
                    else
                    {
                        liste_erreur_lors_de_la_sauvegarde.Add(new Tuple<string, int>(texte_erreur, id_catalogue_en_cours));
                    }
                }
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur("Ajouter erreur:\n\n" + ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }

        }

        /// <summary>
        /// Returns the stored message for the index: "" for the per-catalogue placeholder, meaning
        /// no error, and null when the index has no entry or the lookup throws.
        /// </summary>
        private string RecupErreur_Catalogue_en_cours(int id_catalogue_en_cours)
        {
            try
            {
                lock (verrou_erreurs)
                {
                    Tuple<string, int> tuple_existant = liste_erreur_lors_de_la_sauvegarde.FirstOrDefault(x => x.Item2 == id_catalogue_en_cours);

                    if (tuple_existant != null)
                    {
                        return tuple_existant.Item1;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur("Recup erreur catalogue en cours:\n\n" + ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                return null;
            }
        }

        /// <summary>
        /// Moves, rather than copies, the encrypted file from path_source to path_dest, adding
        /// ".gz.cr" to both names when it is absent. It returns "OK" or an error text for the
        /// Resync report. The folders are joined to the name without a separator, so both must end
        /// in a backslash.
        /// </summary>
        private string Copier_fichier(string path_source, string path_dest, string nom_fichier)
        {
            string mMessageErreur = "";

            // Sauvegarde du fichier en local

            string mpath_sourceName = path_source + nom_fichier;

            if (!mpath_sourceName.Contains(".gz.cr"))
            {
                mpath_sourceName += ".gz.cr";
            }

            string mpath_destName = path_dest + nom_fichier;

            if (!mpath_destName.Contains(".gz.cr"))
            {
                mpath_destName += ".gz.cr";
            }


            try
            {
                Log_BraleZo.Instance.Log_new_rubrique();
                Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Début de la copie locale");

                // Check if path exists
                if (!(Directory.Exists(path_dest)))
                {
                    Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Dossier cible innexistant");
                    Directory.CreateDirectory(path_dest);
                    Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Dossier généré : " + path_dest);
                }

                // A destination drive without more free space than the file size gives "Espace de
                // stockage insuffisant" and no move.
                if (Local_espace_de_stockage_disponible(path_dest, mpath_sourceName))
                {
                    // Copier vers le path
                    try
                    {
                        // File.Move will not overwrite an existing file, so a destination file of
                        // the same name is deleted first.
                        if (File.Exists(mpath_destName)) // écrase le fchier de même nom
                        {
                            File.Delete(mpath_destName);
                            Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Fichier destinataire écrasé :" + mpath_destName);
                        }

                        if (File.Exists(mpath_sourceName))
                        {
                            try
                            {
                                // A move within the same volume does not copy the data. Afterwards
                                // the file is gone from the temp folder, so nothing else in the
                                // run can read it from there.
                                File.Move(mpath_sourceName, mpath_destName);
                                mMessageErreur = "OK";
                                Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Copie réussie ");
                                Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Fichier généré : " + mpath_destName);
                            }
                            catch (Exception e)
                            {
                                Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Erreur de copie : " + e.ToString());
                                mMessageErreur = "Erreur de copie";
                                BraleZo.RecupErreur.ClassErreur.Erreur(e.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                            }
                        }
                        else
                        {
                            Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Fichier inexistant : " + path_source + nom_fichier);
                            mMessageErreur = "Fichier innexistant :" + path_source + nom_fichier;
                        }
                    }
                    catch (IOException iox)
                    {
                        Console.WriteLine(iox.Message);
                        Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Erreur de copie : " + iox.ToString());
                        mMessageErreur = "Erreur de copie : " + iox.Message;
                    }
                }
                else
                {
                    // "Espace de stockage local insuffisant"
                    Ecrire_journal_UI(false, "Espace de stockage insuffisant sur la cible");
                    // The journal row is written here, and Sauvegarde_Resync adds another failure
                    // row from the returned text.
                    mMessageErreur = "Espace de stockage insuffisant";
                }
            }
            catch (Exception ex)
            {
                mMessageErreur = "Erreur de copie : " + ex.Message;
            }

            return mMessageErreur;
        }

        /// <summary>
        /// Deletes files in the temp folder whose names start with sauv_ or archive_ (in any letter
        /// case) and whose last extension is none, .gz, .cr or .bak. Example: sauv_x.bak.gz.cr has
        /// the extension .cr and is deleted. Only IOException is caught; other exceptions reach
        /// OnCompleted.
        /// </summary>
        private void Supprimer_fichier_temporaire()
        {
            try
            {
                // directory info to trace directory etc   
                DirectoryInfo dir = new DirectoryInfo(folder_temp_path.Trim());

                //traverse each files in directory   
                foreach (FileInfo file in dir.GetFiles())
                {
                    // The extension test is case-sensitive, so a file ending in ".GZ" is kept.
                    if (file.Name.ToLower().StartsWith("sauv_") || file.Name.ToLower().StartsWith("archive_"))
                    {
                        if (file.Extension == "" || file.Extension == ".gz" || file.Extension == ".cr" || file.Extension == ".bak")
                        {
                            //delete the file   
                            file.Delete();
                        }
                    }
                }
            }

            //exception   
            catch (IOException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// When backup_nbJourSuppr is above 0, deletes files in Form_param.path that were created
        /// before now minus that many days and whose name starts with sauv_ or whose extension is
        /// .cr. Zero or less disables the cleanup.
        /// </summary>
        private void Supprimer_ancienne_sauvegarde_local()
        {
            if (Form_param.backup_nbJourSuppr > 0)
            {
                try
                {
                    // récupère les infos du dossier mentionné
                    DirectoryInfo Folder = new DirectoryInfo(Form_param.path);
                    // Récupère un tableau des fichiers mentionnés
                    FileInfo[] tblFiles = Folder.GetFiles();

                    // Example: with 7, every matching file created more than 7 days before this
                    // moment, to the second, is deleted.
                    DateTime datePasse = DateTime.Now.AddDays(-Form_param.backup_nbJourSuppr);

                    Log_BraleZo.Instance.Log_new_rubrique();
                    Log_BraleZo.Instance.Log("[Sauvegarde][Local][Nettoyage] Début du nettoyage des fichiers anciens j-" + Form_param.backup_nbJourSuppr);

                    foreach (var item in tblFiles)
                    {
                        if (item.CreationTime < datePasse)
                        {
                            // Either condition is enough, so an old .cr file is deleted even when
                            // its name does not start with sauv_.
                            if (item.Name.ToLower().StartsWith("sauv_") || item.Extension == ".cr")
                            {
                                Log_BraleZo.Instance.Log("[Sauvegarde][Local][Nettoyage] Fichier supprimé : " + item.FullName);
                                item.Delete();
                            }
                        }
                    }

                    Log_BraleZo.Instance.Log("[Sauvegarde][Local][Nettoyage] Fin du nettoyage");

                }
                catch (Exception ex)
                {
                    Log_BraleZo.Instance.Log("[Sauvegarde][Local][Nettoyage] Erreur : " + ex.ToString());
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Checks that the free space available to the current user on the destination drive is
        /// strictly greater than the source file's size.
        /// </summary>
        private bool Local_espace_de_stockage_disponible(string drive_path, string file_path)
        {
            bool espace_disponible = false;
            try
            {
                // lecteur à contrôler
                DriveInfo di = new DriveInfo(drive_path);

                // fichier a transferer
                FileInfo fi = new FileInfo(file_path);

                // A missing source file makes fi.Length throw FileNotFoundException, which is an
                // IOException, so the result is false and the reason is logged.
                if (di.AvailableFreeSpace > fi.Length) // au lieu de di.TotalFreeSpace

                    espace_disponible = true;

                else

                    Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Espace de stockage insuffisant");

            }
            catch (IOException ex)
            {
                // Other exception types, such as an invalid drive name, propagate to
                // Copier_fichier's outer catch.
                Log_BraleZo.Instance.Log("[Sauvegarde][Local][Copie] Erreur : \n" + ex.ToString() + "\n");
            }

            return espace_disponible;
        }

        /// <summary>
        /// Lists the FTP subfolder and keeps the names that start with sauv_, reading a dd_MM_yyyy
        /// date from each. When more than six such files exist, it deletes those dated before today
        /// minus backup_nbJourSuppr days, in listing order, stopping as soon as six remain.
        /// Example: 9 files, 5 of them old, gives 3 deletions.
        /// </summary>
        private void Ftp_supprimer_ancienne_version(string sous_repertoire)
        {
            try
            {
                if (Form_param.backup_nbJourSuppr > 0)
                {
                    DateTime date_limite;
                    // The first dd_dd_dddd group in the name is taken as the file date. This
                    // matches the dd_MM_yyyy part that Sauvegarde_Async writes under a dd/MM/yyyy
                    // culture.
                    string regex_date_fichier = @"\d{2}_\d{2}_\d{4}";
                    string regex_nom_fichier = "sauv_";

                    Log_BraleZo.Instance.Log_new_rubrique();
                    Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Nettoyage] Début du nettoyage des anciens fichiers - " + Form_param.backup_nbJourSuppr);

                    date_limite = DateTime.Now.AddDays(-Form_param.backup_nbJourSuppr);

                    Ftp workFTP = null;
                    List<FileCloud> filesCloud = new List<FileCloud>();
                    try
                    {
                        // creation de la classe FTP
                        workFTP = new Ftp("ftp://" + Form_param.serveurFTP, Form_param.login, Form_param.password);

                        // récupération du contenu du répertoire en version simple
                        string[] list = workFTP.DirectoryListSimple("\\files\\" + sous_repertoire);

                        if (list != null)
                        {
                            foreach (string fichier in list)
                            {
                                // The listing may include the subfolder prefix, so it is stripped
                                // before the sauv_ test.
                                string file_name = fichier.Replace(sous_repertoire + "/", "");
                                if (file_name.StartsWith(regex_nom_fichier))
                                {
                                    FileCloud fileCloud = new FileCloud();
                                    fileCloud.Name = file_name;
                                    try
                                    {
                                        // A name without a date that parses keeps Date at
                                        // DateTime.MinValue. It therefore counts as older than any
                                        // limit and is deleted first.
                                        Match match = Regex.Match(file_name, regex_date_fichier);
                                        if (match.Success && DateTime.TryParseExact(match.Value,"dd_MM_yyyy",null, DateTimeStyles.None, out DateTime date_file))
                                        {
                                            fileCloud.Date = date_file;
                                        }

                                        filesCloud.Add(fileCloud);

                                    }
                                    catch (Exception ex)
                                    {
                                        ClassErreur.Erreur(ex.ToString(), $"Erreur de la récupération de la date du ficher {file_name}");
                                    }
                                }
                            }

                            // Fewer than seven sauv_ files means nothing is deleted, however old
                            // the files are.
                            if (filesCloud.Count > 6)
                            {
                                // FindAll returns a new list, so removing items from filesCloud
                                // inside this loop does not disturb the enumeration.
                                foreach (var item in filesCloud.FindAll(e =>e.Date.Date < date_limite.Date))
                                {
                                    if (filesCloud.Count <= 6)
                                    {
                                        break;
                                    }
                                    workFTP.Delete("\\files\\" + Form_param.sousrep + "\\" + item.Name);
                                    Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Nettoyage] Fichier supprimé :" + @"\files\" + sous_repertoire + @"\" + item.Name);
                                    filesCloud.Remove(item);
                                }
                            }
                        }

                        Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Nettoyage] Fin du nettoyage");
                    }
                    catch (WebException ex)
                    {
                        Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Nettoyage] Erreur : " + ex.ToString());
                        // ex.Response is null when no server response arrived; the log line below
                        // uses ?. to cover that.
                        FtpWebResponse response = (FtpWebResponse)ex.Response;
                        Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Nettoyage] FTPErreur : " + response?.StatusDescription);
                    }
                }
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
        }
         
        /// <summary>
        /// Creates files/&lt;sous_rep&gt; on the server and returns "OK". "OK" is also returned
        /// when the server answers 550 with exactly the "File exists" text. Any other WebException
        /// returns the exception message. Other exception types propagate to the caller.
        /// </summary>
        public string Ftp_create_directory(string sous_rep)
        {
            string retour = "";

            Ftp workFTP = new Ftp("ftp://" + Form_param.serveurFTP, Form_param.login, Form_param.password);
            try
            {
                Log_BraleZo.Instance.Log_new_rubrique();

                // Each call creates one folder level, so callers create the parent <sousrep>
                // first, as Update_sous_dossier_Archive_Cloud does.
                workFTP.CreateDirectory("files/" + sous_rep);
                retour = "OK";
                Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Directory] Création de : /files/" + sous_rep);
            }
            catch (WebException ex)
            {
                FtpWebResponse response = (FtpWebResponse)ex.Response;
                if (response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    // The status text must match exactly, including the final CRLF; any other 550
                    // wording returns the exception message.
                    if (response.StatusDescription == "550 Can't create directory: File exists\r\n")
                    {
                        retour = "OK";
                        Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Directory] Le répertoire " + sous_rep + " existe déja");
                    }
                    else
                    {
                        Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Directory] Erreur : " + ex.ToString());
                        Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Nettoyage] FTPErreur : " + response.StatusDescription);
                        retour = ex.Message;
                    }
                }
                else
                {
                    Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Directory] Erreur : " + ex.ToString());
                    retour = ex.Message;
                }
                // The response is closed whether or not the folder already existed.
                response?.Close();
            }

            return retour;
        }

        /// <summary>
        /// Uploads one file to &lt;repertoire&gt;\&lt;name&gt; on the server after making sure the
        /// folder exists, and returns "OK" or an error text. By default the local file is
        /// folder_temp_path + pNomFichier. With fichier_dans_folder_temp false, pNomFichier is
        /// already the local path. The upload updates progressBar_upload.
        /// </summary>
        public string Ftp_Upload(string pNomFichier, string repertoire, bool fichier_dans_folder_temp = true, bool ecrire_dans_journal = true)
        {
            // debug_step holds the last stage reached and is included in the text returned when an
            // unexpected exception occurs.
            string debug_step = "ftp upload ";
            
            try
            {
                string function_reponse = "";

                // An empty server name returns the "incomplete configuration" text without any
                // connection attempt.
                if (Form_param.serveurFTP != "")
                {
                    // envoi du fichier sur le ftp
                    string directory_reponse = "";
                    debug_step = "ftp upload avant create directory";

                    // The folder must exist before the upload, so any answer other than "OK" ends
                    // with " Erreur FTP : " plus that answer.
                    directory_reponse = Ftp_create_directory(repertoire); // retour : OK/NON

                    debug_step = "ftp upload create directory ok";

                    if (directory_reponse == "OK")
                    {
                        if (ecrire_dans_journal)
                        {
                            Log_BraleZo.Instance.Log_new_rubrique();

                            Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Upload] Début Upload");
                        }

                        try
                        {
                            Ftp workFTP = new Ftp("ftp://" + Form_param.serveurFTP, Form_param.login, Form_param.password);

                            string remote_file = Path.Combine(repertoire, pNomFichier);
                            string local_file = Path.Combine(folder_temp_path, pNomFichier);

                            // The log upload passes a full path, which is used unchanged.
                            if (!fichier_dans_folder_temp)
                            {
                                local_file = pNomFichier;
                            }

                            // Polls once a second, up to 180 times (3 minutes), while the file is
                            // not yet present. This blocks the calling thread, which is the backup
                            // worker.
                            int essais_recuperation_fichier = 180; // 3 minutes de plus max si trop gros !
                            while (essais_recuperation_fichier > 0 && !File.Exists(remote_file) && !File.Exists(local_file))
                            {
                                essais_recuperation_fichier--;
                                Thread.Sleep(1000);
                            }

                            // After the wait, a local file that is still missing is reported with
                            // the debug_step text and nothing is sent.
                            if (!File.Exists(local_file))
                            {
                                debug_step = "Impossible de récupérer le fichier local à envoyer";
                                return debug_step;
                            }

                            debug_step = "ftp upload avant combine remote file: " + remote_file + " local file : " + local_file;
                            // The Ftp class's Upload returns "OK" on success; any other string is
                            // returned to the caller as the error.
                            string local_upload = workFTP.Upload(remote_file, local_file, progressBar_upload);

                            if (local_upload == "OK") 
                            {
                                if (ecrire_dans_journal)
                                {
                                    Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Upload] Upload réussi Fichier généré : " + @"\files\" + repertoire + @"\" + pNomFichier);
                                }

                                function_reponse = "OK";
                            }
                            else
                            {
                                function_reponse = local_upload;
                                if (ecrire_dans_journal)
                                {
                                    Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Upload] Erreur lors de l'upload du Fichier généré : " + @"\files\" + repertoire + @"\" + pNomFichier + ": " + function_reponse);
                                }
                            }
                        }
                        catch (WebException ex)
                        {
                            FtpWebResponse response = (FtpWebResponse)ex.Response;

                            // The server's status text is used when there is one, and the
                            // exception message otherwise.
                            function_reponse = "Upload Fichier - Erreur Upload FTP : " + (response?.StatusDescription ?? ex.Message);
                            if (ecrire_dans_journal)
                            {
                                Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Upload] Erreur : " + response?.StatusDescription + "\n\n" + ex.ToString());
                            }
                        }
                    }
                    else
                    {
                        function_reponse = " Erreur FTP : " + directory_reponse;
                        if (ecrire_dans_journal)
                        {
                            Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Upload] Erreur lors de l'upload du Fichier généré : " + @"\files\" + repertoire + @"\" + pNomFichier + ": " + function_reponse);
                        }
                    }
                }
                else
                {
                    function_reponse = "Configuration du serveur FTP incomplète";
                    if (ecrire_dans_journal)
                    {
                        Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Upload] Configuration du serveur FTP incomplète");
                    }
                }

                return function_reponse;

            }
            catch (Exception e)
            {
                ClassErreur.Erreur(debug_step + "\n" + e.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                return "Erreur ftp upload. " + debug_step + "\n" + e.ToString();
            }
        }

        /// <summary>
        /// Uploads folder_temp_path\&lt;name&gt;.cr to &lt;repertoire&gt; on the server, adding
        /// ".cr" to the name when absent. iteration and maxIteration only appear in the log line.
        /// The server folder is not created here; Update_sous_dossier_Archive_Cloud creates it
        /// before calling.
        /// </summary>
        public string Ftp_Upload_archive(string pNomFichier, string repertoire, string iteration, string maxIteration)
        {
            try
            {
                string function_reponse = "";

                // The archive was encrypted into <name>.cr by Cryptage_fichier, so the upload name
                // is made to match it.
                if (!pNomFichier.ToLower().EndsWith(".cr"))
                {
                    pNomFichier += ".cr";
                }

                if (Form_param.serveurFTP != "")
                {
                    Log_BraleZo.Instance.Log_new_rubrique();

                    Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Upload] Début Upload");

                    try
                    {
                        Ftp workFTP = new Ftp("ftp://" + Form_param.serveurFTP, Form_param.login, Form_param.password);

                        // A null progress bar, so archive uploads do not move progressBar_upload.
                        string local_upload = workFTP.Upload(Path.Combine(repertoire, pNomFichier), Path.Combine(folder_temp_path, pNomFichier), null);

                        if (local_upload == "OK")
                        {
                            Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Upload] Upload réussi Fichier généré : " + @"\files\" + repertoire + @"\" + pNomFichier + " - " + iteration + "/" + maxIteration);

                            function_reponse = "OK";
                        }
                        else
                        {
                            function_reponse = local_upload;
                        }
                    }
                    catch (WebException ex)
                    {
                        Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Upload] Erreur : " + ex.ToString());
                        FtpWebResponse response = (FtpWebResponse)ex.Response;

                        // With no server response, the message comes from the inner exception.
                        if (response != null)
                        {
                            function_reponse = "Upload archive - Erreur Upload FTP :  " + response.StatusDescription;
                            Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Nettoyage] FTPErreur : " + response.StatusDescription);
                        }
                        else
                        {
                            function_reponse = "Upload archive sans reponse - Erreur Upload FTP :  " + ex.InnerException.Message;
                            Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Nettoyage] FTPErreur : " + ex.InnerException.Message);
                        }
                    }
                }
                else
                {
                    function_reponse = "Configuration du serveur FTP incomplète";
                    Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Upload] Configuration du serveur FTP incomplète");
                }

                return function_reponse;
            }
            catch (Exception ex)
            {
                ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                return "Erreur Upload archives";
            }
        }

        /// <summary>
        /// Treats a successful GET of a public web page within 10 s as a working connection. A
        /// non-2xx status makes EnsureSuccessStatusCode throw HttpRequestException, and a timeout
        /// surfaces as TaskCanceledException; the filtered catch turns both into false. Other
        /// exception types propagate to the backup run.
        /// </summary>
        public async Task<bool> IsConnectedToInternet()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(10);

                    using (HttpResponseMessage response = await client.GetAsync("http://www.google.com"))
                    {
                        // Anything other than 2xx throws here, so the IsSuccessStatusCode test
                        // below never returns false.
                        response.EnsureSuccessStatusCode();
                        if (!response.IsSuccessStatusCode)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // The log line is written even when the failure was a timeout and not a missing
                // connection.
                Log_BraleZo.Instance.Log("[Sauvegarde][FTP] Erreur : Pas de connexion Internet");
                return false;
            }
        }

        #region SUBS
        /// <summary>
        /// Shows or hides the two progress bars, the status label and the Cancel button together,
        /// and always resets the tray icon to the idle image. Showing progress must therefore be
        /// followed by setting the working icon, as Sauvegarde does.
        /// </summary>
        private void SetProgressBarVisible(bool pBarVisible)
        {
            // From the worker it calls itself again on the UI thread through Invoke and waits for
            // it to finish.
            if (this.progressBar1.InvokeRequired || this.progressBar_upload.InvokeRequired || this.label1_upload.InvokeRequired)
            {
                SetpBarVisibleCallback d = new SetpBarVisibleCallback(SetProgressBarVisible);
                this.Invoke(d, new object[] { pBarVisible });
            }
            else
            {
                //THREAD UI
                this.Invoke((MethodInvoker)(() =>
                {
                    progressBar1.Visible = pBarVisible;
                    progressBar_upload.Visible = pBarVisible;
                    label1_upload.Visible = pBarVisible;
                    Stop_button.Visible = pBarVisible;

                    // The icon reset is part of hiding or showing progress, so OnCompleted returns
                    // the tray to the idle image.
                    notifyIcon1.Icon = Properties.Resources.Floppy;
                }));
            }

        }

        /// <summary>
        /// Sets the status text, calling itself again on the UI thread through Invoke when called
        /// from the worker. Invoke waits, so the label is updated before the next stage starts.
        /// </summary>
        private void SetLabel(string text)
        {
            if (this.label1_upload.InvokeRequired)
            {
                SetLabelCallback d = new SetLabelCallback(SetLabel);
                this.Invoke(d, new object[] { text });
            }
            else
            {
                label1_upload.Text = text;
            }
        }

        /// <summary>
        /// Balloon tip shown for 2 s with the title "Erreur"; it is called only from the Resync
        /// methods on the UI thread.
        /// </summary>
        private void SetInfoBulle(string text)
        {
            this.notifyIcon1.BalloonTipTitle = "Erreur";
            this.notifyIcon1.BalloonTipText = text;
            this.notifyIcon1.ShowBalloonTip(2000);
        }

        // Ecrire dans journal fonction accessible en UI
        private void Ecrire_journal_UI(bool success, string pRaison)
        {
            // Called from the worker, it runs itself again on the grid's thread. It then appends
            // one row with the time, OK or Echec, and the text, green for success and red for
            // failure.
            if (this.dataGridView1.InvokeRequired)
            {
                this.dataGridView1.Invoke(new Action(() => { Ecrire_journal_UI(success, pRaison); }));
            }
            else
            {
                if (success == true)
                {
                    dataGridView1.Rows.Add();
                    dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[Column_date.Index].Value = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[Etat.Index].Value = "OK";
                    dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[Column_raison.Index].Value = pRaison;

                    dataGridView1.Rows[dataGridView1.Rows.Count - 1].DefaultCellStyle.BackColor = Color.LightGreen;
                }
                else
                {
                    dataGridView1.Rows.Add();
                    dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[Column_date.Index].Value = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[Etat.Index].Value = "Echec";
                    dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[Column_raison.Index].Value = pRaison;

                    dataGridView1.Rows[dataGridView1.Rows.Count - 1].DefaultCellStyle.BackColor = Color.Red;
                }
            }
        }

        // methode pour afficher message(Incon réduite dans system tray
        private void Set_message_notify_Incon(string title, string text, int milliseconde)
        {
            // The caller chooses the display time; the callers here use 9000 ms.
            this.notifyIcon1.BalloonTipTitle = title;
            this.notifyIcon1.BalloonTipText = text;
            this.notifyIcon1.ShowBalloonTip(milliseconde);
        }

        // methode pour afficher le message d erreur (quelques lignes Et 5 mins pour le lire)
        private void Set_Alert_Message(string msg_erreur)
        {
            // Not modal, so several alerts can be open at once and the backup flow does not wait
            // for them.
            Alert_Erreur_Form form_alert = new Alert_Erreur_Form(msg_erreur);
            form_alert.Show();
        }
        #endregion

        /// <summary>
        /// PROCEDURE QUI GERE LA FENETRE DE PARAMETRES DU LOGICIEL
        /// </summary>
        private void Params_process()
        {
            // Raz runs only when the settings dialog returns OK. It reloads the configuration and
            // reschedules both timers.
            try
            {
                Form_param f = new Form_param();
                //OUVERTURE DE LA FENETRE (DEBUT)

                // ON OUVRE LE FENETRE EN CLIQUANT SUR LE BOUTON "Params", QUI EST DANS TOOLSTRIP

                if (f.ShowDialog() == DialogResult.OK)
                {
                    // Raz resets timer1 from the current time, so a run scheduled earlier is
                    // replaced by the new schedule.
                    Raz();
                }

                //OUVERTURE DE LA FENETRE (FIN)
            }
            catch (Exception)
            {
                Set_message_notify_Incon("Erreur parametres", "Erreur survenue lors de l'ouverture du formulaire de paramétrages", 9000);
            }
        }

        #region MAJ
        /// <summary>
        /// Update check started by the user. It is refused during a backup run, and it sets
        /// afficheMessage_MAJ so the handler asks before installing.
        /// </summary>
        private void UpdateMaj()
        {
            try
            {
                if (sauvegarde_en_cours)
                {
                    MessageBox.Show("Une sauvegarde est en cours. Vous devez attendre la fin");
                    return;
                }

                afficheMessage_MAJ = true;

                // The handler is removed before it is added, so repeated checks never register it
                // twice and one check gives one callback.
                AutoUpdater.CheckForUpdateEvent -= AutoUpdaterOnCheckForUpdateEvent;
                AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
                AutoUpdater.Start(lien_sauvBD_xml);
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
        }
        /// <summary>
        /// Hourly silent check. With afficheMessage_MAJ false, an available update is installed
        /// without asking, and "up to date" shows nothing.
        /// </summary>
        private void CheckUpdate()
        {
            afficheMessage_MAJ = false;

            AutoUpdater.CheckForUpdateEvent -= AutoUpdaterOnCheckForUpdateEvent;
            AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
            AutoUpdater.Start(lien_sauvBD_xml);
        }

        /// <summary>
        /// Handles the update check result. A newer version is installed, after a confirmation
        /// dialog for manual checks or directly for timed checks. When up to date, a manual check
        /// can still offer to download the same version. Errors are shown only for manual checks.
        /// </summary>
        private void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {
            try
            {
                if (args != null)
                {
                    if (args.IsUpdateAvailable)
                    {
                        // afficheMessage_MAJ was set by whichever of UpdateMaj or CheckUpdate
                        // started the check.
                        if (afficheMessage_MAJ)
                        {
                            Form_AutoUpdateQuestion frm_update = new Form_AutoUpdateQuestion();
                            DialogResult dialogResult = frm_update.ShowDialog(args, "Nouvelle version disponible",
                                string.Format("La nouvelle version {0} est disponible. vous utilisez la version {1}.",
                                    args.CurrentVersion, args.InstalledVersion));

                            if (dialogResult.Equals(DialogResult.OK))
                            {
                                try
                                {
                                    Lancer_MAJ(args);

                                }
                                catch (Exception exception)
                                {
                                    MessageBox.Show(exception.Message, exception.GetType().ToString(), MessageBoxButtons.OK,
                                        MessageBoxIcon.Hand);
                                }
                            }
                        }
                        else
                        {
                            // Timed checks install without asking; Lancer_MAJ exits the
                            // application when the download succeeds.
                            Lancer_MAJ(args);
                        }
                    }
                    else
                    {
                        if (afficheMessage_MAJ)
                        {
                            MessageBox.Show("Votre programme est à jour");
                            // Re-download is offered only when the server's version string equals
                            // the installed version's text.
                            if (args.CurrentVersion != null && args.CurrentVersion == args.InstalledVersion.ToString())
                            {
                                if (MessageBox.Show("La version sur le serveur est la même, voulez vous quand même la télécharger ?", "TELECHARGER MEME NUMERO DE VERSION ?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    try
                                    {
                                        Lancer_MAJ(args);

                                    }
                                    catch (Exception exception)
                                    {
                                        MessageBox.Show(exception.Message, exception.GetType().ToString(), MessageBoxButtons.OK,
                                            MessageBoxIcon.Hand);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (afficheMessage_MAJ)
                    {
                        if (args.Error is WebException)
                        {
                            MessageBox.Show(
                                @"Un problème est survenu lors de la connexion au serveur de mise à jour. Veuillez vérifier votre connexion Internet et réessayer ultérieurement.\n\n" +
                                args.Error.Message,
                                @"Échec de la vérification des mises à jour", MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
                        }
                        else
                        {
                            MessageBox.Show(args.Error.Message, args.Error.GetType().ToString(), MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                BraleZo.RecupErreur.ClassErreur.Erreur("Probleme avec autoupdate\n" + ex.ToString(), "Sauv BD: " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
        }

        /// <summary>
        /// Deletes the log file after disposing the log instance, then downloads the update with
        /// administrator rights. The application exits only when DownloadUpdate returns true.
        /// </summary>
        private void Lancer_MAJ(UpdateInfoEventArgs args)
        {
            try
            {
                // The log is disposed before File.Delete so the delete works on the file.
                if (File.Exists(Log_BraleZo.logFilePath))
                {
                    Log_BraleZo.Instance.Dispose();
                    File.Delete(Log_BraleZo.logFilePath);
                }

                // Set before DownloadUpdate so the update runs with administrator rights.
                AutoUpdater.RunUpdateAsAdmin = true;

                // False leaves the application running with the log file already deleted.
                if (AutoUpdater.DownloadUpdate(args))
                {
                    Application.Exit();
                }
            }
            catch (Exception e)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur("Probleme avec la mise à jour automatique du programme.\n" + e.ToString(), "Sauv BD: " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
        }

        #endregion

        #region BOUTONS
        /// <summary>
        /// Manual start. It requires FTP or local backup to be enabled, because without a
        /// destination there is nowhere to put the encrypted files.
        /// </summary>
        private void Sauv_button1_Click(object sender, EventArgs e)
        {
            // Database and folder backup flags are not tested here; Sauvegarde_Async skips
            // whichever is disabled.
            if(Form_param.sauvegarde_local || Form_param.sauvegarde_ftp)
            {
                Log_BraleZo.Instance.Log_new_rubrique();
                Log_BraleZo.Instance.Log("[Sauvegarde] Déclenchement manuel (appuie sur bouton sauvegarde) ");

                if (!sauvegarde_en_cours)
                {
                    Sauvegarde();
                }
            }
            else
			{
                MessageBox.Show("Aucun moyen de sauvegarde n'a été paramétrée. Veuillez compléter le formulaire de paramètres pour effectuer une sauvegarde.");
			}
        }

        private void Journal_button_Click(object sender, EventArgs e)
        {
            // Relative path, resolved against the working directory. A missing file does nothing.
            string file = @"journal_log_sauvegardes.txt";

            if (!File.Exists(file))
            {
                return;
            }

            // On .NET the file opens with its associated program through the shell; on Mono,
            // xdg-open is used.
            Process.Start(Type.GetType("Mono.Runtime") == null ? new ProcessStartInfo(file) : new ProcessStartInfo("xdg-open", file)); // Mono n'ouvre pas un document par le shell
        }

        /// <summary>
        /// After confirmation, clears sauvegarde_en_cours and sets sauvegarde_annulee, so the
        /// worker skips its remaining stages and the Resync methods only log a cancellation. It
        /// then hides the progress controls and aborts the thread.
        /// </summary>
        private void Stop_button_Click(object sender, EventArgs e)
        {
            try
            {
                // The question is asked when a run is active, or when the thread object exists but
                // was never started.
                if (_backgroundThread.ThreadState == System.Threading.ThreadState.Unstarted || sauvegarde_en_cours)
                {
                    if (MessageBox.Show("Etes vous sûr de vouloir annuler les opérations de sauvegardes ? ", "Annuler", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        sauvegarde_en_cours = false;
                        sauvegarde_annulee = true;
                        SetProgressBarVisible(false);
                        // Thread.Abort is called after the flags are set, so any code the worker
                        // still runs sees the cancelled state.
                        _backgroundThread.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                sauvegarde_en_cours = false;
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
        }

        /// <summary>
        /// timer1 is disabled while the password and decrypt dialogs are open, so no scheduled
        /// backup starts meanwhile; the finally turns it back on.
        /// </summary>
        private void Decrypt_Button_Click(object sender, EventArgs e)
        {
            try
            {
                // A WinForms timer that is disabled and then enabled again starts counting its
                // interval from zero.
                timer1.Enabled = false;
                if (sauvegarde_en_cours)
                {
                    Set_message_notify_Incon("Sauvegarde en cours", "Une sauvegarde est en cours.Veuillez attendre la fin de cette opération s'il vous plaît.", 9000);
                }
                else
                {

                    // The decrypt window opens only after the admin password dialog returns OK.
                    Mdp_admin_Form fmdpAdmin = new Mdp_admin_Form();
                    if (fmdpAdmin.ShowDialog() == DialogResult.OK)
                    {
                        //OUVERTURE DE LA FENETRE (DEBUT)
                        Decrypt_local_Form frm = new Decrypt_local_Form();

                        //OUVERTURE DE LA FENETRE (FIN)

                        frm.ShowDialog();
                    }

                }
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
            finally
            {
                timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Same flow as Decrypt_Button_Click for a file on the FTP server: timer1 paused, admin
        /// password, then the FTP decrypt window.
        /// </summary>
        private void Decrypt_FTP_Button_Click(object sender, EventArgs e)
        {
            try
            {
                timer1.Enabled = false;
                if (sauvegarde_en_cours)
                {
                    Set_message_notify_Incon("Sauvegarde en cours", "Une sauvegarde est en cours.Veuillez attendre la fin de cette opération s'il vous plaît.", 9000);
                }
                else
                {
                    Mdp_admin_Form fmdpAdmin = new Mdp_admin_Form();
                    if (fmdpAdmin.ShowDialog() == DialogResult.OK)
                    {
                        //OUVERTURE DE LA FENETRE (DEBUT)
                        Decrypt_ftp_Form frm = new Decrypt_ftp_Form();

                        //OUVERTURE DE LA FENETRE (FIN)
                        frm.ShowDialog();
                    }
                }

                timer1.Enabled = true;
            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur(ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
            finally
            {
                timer1.Enabled = true;
            }
        }
        #endregion

        #region Formulaire fermeture
        /// <summary>
        /// Only closes started by the user are questioned. The user must confirm and then enter the
        /// admin password, and refusing either cancels the close. Other reasons, such as
        /// Application.Exit after an update or the end of a session, pass straight through.
        /// </summary>
        private void FormAccueil_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // CloseReason.UserClosing covers the title-bar close button and Alt+F4.
                if (e.CloseReason == CloseReason.UserClosing)
                {


                    // Pas de sauvegarde en cours
                    if (!sauvegarde_en_cours)
                    {
                        // Demande à l'utilisateur s'il veut quitter
                        if (MessageBox.Show("Êtes-vous sûr(e) de vouloir quitter ce programme ?" + "\nLes sauvegardes programmées vont être annulées!", "ARRET DES TRANSFERTS ?", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                        {
                            e.Cancel = true;
                        }
                        else
                        {
                            // Even after confirming, the close goes ahead only with the admin
                            // password.
                            Mdp_admin_Form fmdpAdmin = new Mdp_admin_Form();
                            if (fmdpAdmin.ShowDialog() == DialogResult.OK)
                            {
                                Log_BraleZo.Instance.Log("[Aplication] Fermeture manuel");
                            }
                            else
                            {
                                e.Cancel = true;
                            }


                        }

                    }
                    else  //Sauvegarde en cours 
                    {
                        // Demande à l'utilisateur s'il veut quitter
                        if (MessageBox.Show("Êtes-vous sûr(e) de vouloir quitter ce programme ?" + "\nUne tentative de sauvegarde est en cours! Les transferts vont s'arrêter", "ARRET DES TRANSFERTS ?", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                        {
                            e.Cancel = true;
                        }
                        else
                        {
                            Mdp_admin_Form fmdpAdmin = new Mdp_admin_Form();
                            if (fmdpAdmin.ShowDialog() == DialogResult.OK)
                            {
                                Log_BraleZo.Instance.Log("[Sauvegarde] Arrêt utilisateur");
                                Log_BraleZo.Instance.Log("[Aplication] Fermeture manuel");
                            }
                            else
                            {
                                e.Cancel = true;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Log_BraleZo.Instance.Log("[Aplication] Erreur de fermeture :" + ex.ToString());
                Set_message_notify_Incon("Erreur fermeture", "Erreur survenue lors de la fermeture de l'application : " + ex.ToString(), 9000);
            }
        }

        #endregion

        #region Evenements diverses


        /// <summary>
        /// Clicking the tray icon restores the window; SizeChanged then swaps tray and taskbar.
        /// </summary>
        private void NotifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Normal state hides the tray icon and shows the taskbar button; minimized does the
        /// reverse, so the minimized window lives only in the tray.
        /// </summary>
        private void FormAccueil_SizeChanged(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Normal)
            {
                notifyIcon1.Visible = false;
                if (Type.GetType("Mono.Runtime") == null) ShowInTaskbar = true; // sous Mono, changer ShowInTaskbar recrée la fenêtre et relance Load
            }
            else if (WindowState == FormWindowState.Minimized)
            {
                if (Type.GetType("Mono.Runtime") == null) ShowInTaskbar = false;
                notifyIcon1.Visible = true;
            }

        }

        #endregion

        #region Params() & maj
        /// <summary>
        /// Settings require the admin password. The current settings are written to the log
        /// afterwards, whether or not anything changed.
        /// </summary>
        private void Params_ToolStripButton1_Click(object sender, EventArgs e)
        {
            Mdp_admin_Form fmdpAdmin = new Mdp_admin_Form();
            if (fmdpAdmin.ShowDialog() == DialogResult.OK)
            {
                Params_process();
            }
            // Logged even when the password was refused.
            Log_BraleZo.Instance.Log_new_rubrique();
            Log_BraleZo.Instance.Log_parametrage();
        }

        private void Maj_ToolStripButton1_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateMaj();
            }
            catch (Exception ex)
            {
                Log_BraleZo.Instance.Log("[Aplication][MAJ]  Erreur :" + ex.ToString());
            }
        }
        #endregion

        #region Timers
        /// <summary>
        /// Each tick first sets the next interval to backup_interval hours, for example 4 → 14 400
        /// 000 ms. It then starts a backup unless the current time is inside the break period or a
        /// run is active. A tick inside the break is skipped until the following interval.
        /// backup_interval must be between 1 and 596 hours: 0 gives an interval the timer rejects,
        /// and 597 overflows the int product.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                Log_BraleZo.Instance.Log_new_rubrique();
                Log_BraleZo.Instance.Log("[Sauvegarde] Déclenchement programmé (timer tick)");

                // On affecte à l'interval du timer1 le temps avant la prochaine sauvegarde
                // Ne pas rajouter de milliseconde: la valeur de l'interval est stocké en ms elle est comparée avec un int dans l'instruction ci-dessous
                timer1.Interval = Form_param.backup_interval * 3600 * 1000;
                // The next time is based on the new interval, so the label shows the next periodic
                // tick even when this one is skipped.
                date_prochaine_sauv_auto = DateTime.Now.AddMilliseconds(timer1.Interval);

                Log_BraleZo.Instance.Log_new_rubrique();
                Log_BraleZo.Instance.Log("[Timer] Prochaine sauvegarde le: " + date_prochaine_sauv_auto.ToString("dd/MM/yyyy HH:mm:ss"));

                label_info_prochaine_sauvegarde.Invoke(new Action(() =>
                {
                    label_info_prochaine_sauvegarde.Text = "Prochaine sauvegarde le: " + date_prochaine_sauv_auto.ToString("dd/MM/yyyy HH:mm:ss");
                }));

                // Without FTP or local backup enabled, ticks only move the schedule forward.
                if (Form_param.sauvegarde_ftp || Form_param.sauvegarde_local)
                {
                    DateTime dateNow = DateTime.Now;

                    // Le timer TICK, donc c'est le moment de lancer la sauvegarde
                    if (Form_param.break_period)
                    {
                        // Période sur deux jours
                        if (Form_param.break_debut_periode > Form_param.break_fin_periode)
                        {
                            // Si pas dans la période de temps mort
                            if (dateNow.TimeOfDay < Form_param.break_debut_periode.TimeOfDay &&
                                dateNow.TimeOfDay > Form_param.break_fin_periode.TimeOfDay)
                            {
                                // Pas de sauvegarde en cours
                                if (!sauvegarde_en_cours)
                                {
                                    Sauvegarde();
                                }
                                else
                                {
                                    Log_BraleZo.Instance.Log("[Sauvegarde] Une sauvegarde est déjà en cours (timer tick)");
                                }
                            }

                            // Dans la période de temps mort
                            else
                            {
                                Log_BraleZo.Instance.Log("[Sauvegarde] Le tick du timer de sauvegarde vient de ticker pendant la période de temps mort " +
                                                            String.Format("(entre {0} et {1}.", Form_param.break_debut_periode.TimeOfDay, Form_param.break_fin_periode.TimeOfDay));
                            }
                        }
                        // Période sur un jour
                        else
                        {
                            // Si pas dans la période de temps mort
                            if (dateNow.TimeOfDay < Form_param.break_debut_periode.TimeOfDay || dateNow.TimeOfDay > Form_param.break_fin_periode.TimeOfDay)
                            {
                                // Pas de sauvegarde en cours
                                if (!sauvegarde_en_cours)
                                {
                                    Sauvegarde();
                                }
                                else
                                {
                                    Log_BraleZo.Instance.Log("[Sauvegarde] Une sauvegarde est déjà en cours (timer tick)");
                                }
                            }

                            // Dans la période de temps mort
                            else
                            {
                                Log_BraleZo.Instance.Log("[Sauvegarde] Le tick du timer de sauvegarde vient de ticker pendant la période de temps mort " +
                                                            String.Format("(entre {0} et {1}.", Form_param.break_debut_periode.TimeOfDay, Form_param.break_fin_periode.TimeOfDay));
                            }
                        }
                    }

                    // Pas de période de temps mort
                    else
                    {
                        // Pas de sauvegarde en cours
                        if (!sauvegarde_en_cours)
                        {
                            Sauvegarde();
                        }
                        else
                        {
                            Log_BraleZo.Instance.Log("[Sauvegarde] Une sauvegarde est déjà en cours (timer tick)");
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                BraleZo.RecupErreur.ClassErreur.Erreur("Erreur survenue lors du tick du timer de sauvegarde\n\n" + ex.ToString(), "sauvegarde v." + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            }
        }

        /// <summary>
        /// Checks for updates silently, skipping any tick that falls during a backup run.
        /// </summary>
        private void Timer2_Tick(object sender, EventArgs e)
        {
            try
            {
                // After the first 5 s tick, every later check comes one hour after the previous
                // one.
                timer2.Interval = delai_timer_check_sauvegarde;

                // Mise a jour
                if (!sauvegarde_en_cours)
                {
                    CheckUpdate();
                }
            }
            catch (Exception ex)
            {
                Log_BraleZo.Instance.Log("[Aplication][Timer MAJ]  Erreur :" + ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Writes the last log line and disposes the log when the application exits, then ends the
        /// message loop on this thread.
        /// </summary>
        private void OnApplicationExit(object sender, EventArgs e)
        {
            Log_BraleZo.Instance.Log("[Aplication] Fermeture de l'application");

            Log_BraleZo.Instance.Dispose();
            // ExitThread also stops the message loop of the current thread.
            Application.ExitThread();
        }

        /// <summary>
        /// Static handler: it logs and ends the process immediately with code 0, with no
        /// confirmation and no backup cleanup.
        /// </summary>
        private static void SystemEvents_SessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
        {
            Log_BraleZo.Instance.Log("[Aplication] Fin de la session");
            System.Environment.Exit(0);
        }

        #region Creation_Dossier_Archive

        /// <summary>
        /// Runs only when FTP backup is on and C:\gc\archives exists, and sets sauvegarde_archive
        /// to match. Update_sous_dossier_Archive_Cloud stores errors in erreur_replication_archive,
        /// and the last one becomes the return value, or "OK" when there was none. Its exceptions
        /// are rethrown and handled here.
        /// </summary>
        private string Replication_Dossier_Archive()
        {
            string retour = "";

            try
            {
                // Both conditions are checked on every run, so sauvegarde_archive follows the
                // current settings.
                if (Form_param.sauvegarde_ftp && Directory.Exists(folder_archive))
                {
                    sauvegarde_archive = true;
                    erreur_replication_archive = "";
                    Update_sous_dossier_Archive_Cloud(""); // Lit le repertoire local et le compare avec celui deja present sur le cloud
                    // Only the last error recorded during the whole tree walk is returned.
                    retour = erreur_replication_archive == "" ? "OK" : erreur_replication_archive;
                    if (retour == "OK")
                    {
                        Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Replication] Dossier Archive à jour");
                    }
                }
                else
                {
                    sauvegarde_archive = false;                  
                }
            }
            catch (WebException ex)
            {
                Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Replication][Erreur] Erreur : " + ex.ToString());
                // ex.Response is null when no server response arrived, and the return value then
                // stays empty.
                FtpWebResponse response = (FtpWebResponse)ex.Response;
                if (response != null)
                {
                    Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Replication][FTPErreur] Dossier Caisse .\nFTPErreur : " + response.StatusDescription);
                    retour = "Replication dossier archive Erreur FTP : " + response.StatusDescription;
                }
            }
            catch (Exception ex)
            {
                Log_BraleZo.Instance.Log("[Sauvegarde][FTP][Supression] Dossier Caisse. \nErreur : " + ex.ToString());
                // Other errors return a short fixed text; the details are in the log.
                retour = "cf. LogHelper log";
            }

            return retour;
        }


        /// <summary>
        /// Encrypts the file into folder_temp_path\&lt;name&gt;.cr, deleting an earlier output of
        /// the same name first, and returns whether the encryption succeeded.
        /// </summary>
        private bool Cryptage_fichier(FileInfo file, string path_local)
        {
            bool crypte = false;
            string fileName = file.Name;

            Log_BraleZo.Instance.Log_new_rubrique();
            Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Replication][Cryptage] Début cryptage ");

            //Cryptage du fichier .zip à l'aide d'un mot de passe fourni
            string destfileName = folder_temp_path + fileName + ".cr";

            // Any earlier .cr file of the same name is deleted before encryption writes the new
            // one.
            if (File.Exists(destfileName)) //écrase le fchier de même nom
            {
                File.Delete(destfileName);
            }

            // The source stays where it is; only the encrypted copy goes to the temp folder.
            if (Securite.F_EncryptFile(file.FullName, folder_temp_path + fileName + ".cr"))
            {
                crypte = true;
                Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Replication][Cryptage] Cryptage réussi Fichier généré : " + fileName + ".cr");
            }
            else
            {
                Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Replication][Cryptage] Echec du cryptage");
            }

            return crypte;
        }

        /// <summary>
        /// Local variant of the replication. It copies C:\gc\archives, or its path_directory
        /// subfolder, into c:\gc\files\&lt;sousrep&gt;\Archives. Each file with no &lt;name&gt;.cr
        /// counterpart there is encrypted, and the walk recurses into subfolders.
        /// </summary>
        private void Update_sous_dossier_Archive_local(string path_directory)
        {
            // path_directory is relative with no leading backslash, for example A\B, so it is
            // appended after "Archives\".
            string folder_cloud_path = @"c:\gc\files\" + Form_param.sousrep + @"\Archives\" + path_directory;
            string folder_local_path = folder_archive + path_directory;
            bool existeDejà = false;

            //On vérifie que le dossier cible exixte, sinon on le crée
            create_directory(folder_cloud_path); 

            //Récupération dela liste des fichiers
            FileInfo[] Files = new DirectoryInfo(folder_local_path).GetFiles();

            // The destination listing is read once per folder, before any copy; files encrypted in
            // this pass are not in it.
            if(Files.Length != 0)
            {
                //On  Connecte au serveur ftp
                Ftp workFTP = new Ftp("ftp://" + Form_param.serveurFTP, Form_param.login, Form_param.password);

                //Récupération dela liste des fichiers déja présents dans le dossier cible
                FileInfo[] Files_copied = new DirectoryInfo(folder_cloud_path).GetFiles();

                foreach (var f in Files)
                {
                    foreach (var fc in Files_copied)
                    {
                        // A file counts as present when the destination has the same name plus
                        // ".cr", compared with case.
                        if(f.Name + ".cr" == fc.Name)
                        {
                            existeDejà = true;
                            break;
                        }
                    }

                    if(!existeDejà)
                    {
                        Copie_Fichier_Archive(f, folder_local_path, folder_cloud_path);
                    }
                    else
                    {
                        existeDejà = false;
                    }
                }
            }
                        
            // Subfolders are processed after the files, depth first.
            DirectoryInfo[] dirs = new DirectoryInfo(folder_local_path).GetDirectories();

            if(dirs.Length != 0)
            {
                foreach (var d in dirs)
                {
                    string path = "";
                    if (string.IsNullOrEmpty(path_directory))
                    {
                        path = d.Name;
                    }
                    else
                    {
                        path = path_directory + @"\" + d.Name;
                    }
                    Update_sous_dossier_Archive_local(path);
                }
            }
        }

        /// <summary>
        /// Encrypts and moves a file when its attributes are exactly Archive or its extension is
        /// .zip, .rar or .gz. The attribute test is an equality, so Archive combined with any other
        /// attribute does not match on its own.
        /// </summary>
        private void Copie_Fichier_Archive(FileInfo file, string path_local, string path_cloud)
        {
            // Either condition is enough; the extension test is case-sensitive.
            if ((file.Attributes == FileAttributes.Archive) || (file.Extension == ".zip") || (file.Extension == ".rar") || (file.Extension == ".gz"))
            {
                if (Cryptage_fichier(file, path_local))
                {
                    copie_fichier(file.Name, path_cloud);
                }
            }
        }

        /// <summary>
        /// Creates the folder, including any missing parents, only when it does not exist yet, and
        /// logs the creation.
        /// </summary>
        private void create_directory(string directory)
        {
            //On vérifie que le dossier cible exixte, sinon on le crée
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
                Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Replication][Local][Dossier] Création du dossier : " + directory);
            }
        }

        private void copie_fichier(string file, string repertoire)
        {
            //Déplacement du fichier crypté vers le répertoire cible
            FileInfo copy = new FileInfo(folder_temp_path + file + ".cr");

            string destfileName = repertoire + "\\" + file + ".cr";

            try
            {
                // MoveTo will not overwrite an existing file, so an existing target makes this
                // fail and go to the catch.
                copy.MoveTo(destfileName);
                Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Replication][Local][Copie] Copie réussie ");
                Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Replication][Local][Copie] Fichier généré : " + destfileName);
            }
            catch (Exception ex)
            {
                Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Replication][Local][Copie] Erreur de copie : " + ex.ToString());
            }
        }

        /// <summary>
        /// Recursive replication of C:\gc\archives to the FTP server. For the folder at
        /// C:\gc\archives + path_directory it makes sure &lt;sousrep&gt;\Archives + path_directory
        /// exists on the server and lists the files already there. It encrypts and uploads each
        /// local file whose normalized name is missing, then recurses with "\&lt;subfolder&gt;"
        /// appended. Errors go into erreur_replication_archive instead of being returned, so a
        /// later error overwrites an earlier one.
        /// </summary>
        private void Update_sous_dossier_Archive_Cloud(string path_directory)
        {
            try
            {
                SetLabel("Réplication du dossier archive  ");

                //Récupération des données de la liste des repertoires
                string retour = Ftp_create_directory(Form_param.sousrep);
                if (retour != "OK")
                {
                    Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Fichiers] Aucune archive présente localement");
                    erreur_replication_archive = retour;
                    return;
                }

                Log_BraleZo.Instance.Log_new_rubrique();

                // path_directory is empty or starts with a backslash, for example \A\B, so it is
                // appended right after "Archives".
                string folder_cloud_path = @"\files\" + Form_param.sousrep + @"\Archives" + path_directory;
                string folder_cloud_upload_path = Form_param.sousrep + @"\Archives" + path_directory;
                string folder_local_path = @"c:\gc\archives" + path_directory;
                bool sauvegardeDejà = false;

                //On vérifie que le dossier cible exixte, sinon on le crée
                string create_result = Ftp_create_directory(folder_cloud_upload_path);

                // Files are handled only after the server folder exists, so every upload has a
                // target.
                if (create_result == "OK")
                {
                    //Récupération dela liste des fichiers
                    FileInfo[] Files = new DirectoryInfo(folder_local_path).GetFiles();


                    // An empty local folder is only logged, but its subfolders are still walked
                    // below.
                    if (Files.Length != 0)
                    {
                        //On  Connecte au serveur ftp
                        Ftp workFTP = new Ftp("ftp://" + Form_param.serveurFTP, Form_param.login, Form_param.password);

                        //Récupération dela liste des fichiers déja présents dans le dossier cible
                        string[] list_newFiles = workFTP.DirectoryListSimple(folder_cloud_path);

                        // With detailed logging, both the local and the remote listings are
                        // written to the log.
                        if (Form_param.debug_log_detail)
                        {
                            for (int j = 0; j < Files.Length; j++)
                            {
                                Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Fichiers] Fichier présent localement: " + Files[j].Name);
                            }

                            if (list_newFiles.Length != 0)
                            {
                                for (int i = 0; i < list_newFiles.Length; i++)
                                {
                                    if (!String.IsNullOrEmpty(list_newFiles[i]))
                                    {
                                        Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Fichiers] Fichier présent sur le cloud: " + list_newFiles[i]);
                                    }
                                }
                            }
                            else
                            {
                                Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Fichiers] Aucune archive présente sur le cloud");
                            }
                        }

                        // sortie counts the files still to upload and is computed only with
                        // detailed logging. The label then shows "iteration/sortie"; otherwise
                        // both values are empty.
                        var sortie = 0; // gestion de l'affichage dans la barre de Sauvegarde
                        if (Form_param.debug_log_detail)
                        {
                            bool existeDejà = false;
                            foreach (var item in Files)
                            {
                                existeDejà = false;
                                foreach (var item_upload in list_newFiles)
                                {
                                    // Names are compared after NormeNomFichier, so local x.zip
                                    // matches remote x.zip.cr.
                                    string nomFichierLocal = NormeNomFichier(item.Name);
                                    string nomFichierFTP = NormeNomFichier(Path.GetFileName(item_upload));

                                    if (nomFichierLocal == nomFichierFTP)
                                    {
                                        existeDejà = true;
                                        break;
                                    }
                                }
                                if (existeDejà == false)
                                {
                                    sortie++;
                                }
                            }
                        }

                        // iteration counts only the files actually sent, and is used only for the
                        // label and the log.
                        var iteration = 1;
                        foreach (var Item in Files)
                        {
                            sauvegardeDejà = false;
                            foreach (var item_upload in list_newFiles)
                            {
                                string nomFichierLocal = NormeNomFichier(Item.Name);
                                string nomFichierFTP = NormeNomFichier(Path.GetFileName(item_upload));

                                if (nomFichierLocal == nomFichierFTP)
                                {
                                    sauvegardeDejà = true;
                                    break;
                                }
                            }
                            // Only files with no remote match are encrypted and uploaded.
                            if (sauvegardeDejà == false)
                            {
                                if (Form_param.debug_log_detail)
                                {   
                                    Log_BraleZo.Instance.Log_new_rubrique();
                                    Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Fichiers] L'archive suivante doit être compressée/cryptée/Uploadée sur le cloud: " + Item);
                                }

                                // The upload target is the relative folder <sousrep>\Archives...,
                                // while the listing above used \files\....
                                string retour_upload = Upload_FTP_Fichier_Archive(Item, folder_local_path, folder_cloud_upload_path, 
                                                                       Form_param.debug_log_detail ? iteration.ToString(): "", Form_param.debug_log_detail ? sortie.ToString() : "");
                                // An empty result means the file was skipped, because of its type
                                // or a failed encryption, and is not recorded as an error.
                                if (retour_upload != "" && retour_upload != "OK")
                                {
                                    erreur_replication_archive = retour_upload;
                                }
                                iteration++;
                            }
                        }
                    }
                    else
                    {
                        Log_BraleZo.Instance.Log("[Sauvegarde][Archive][Fichiers] Aucune archive présente localement");
                    }

                    //Approfondissement de l'arborescence si nécessaire
                    DirectoryInfo[] dirs = new DirectoryInfo(folder_local_path).GetDirectories();

                    // Subfolders are processed after this folder's files, depth first.
                    if (dirs.Length != 0)
                    {
                        string pathdir = "";
                        foreach (var dir in dirs)
                        {
                            if (string.IsNullOrEmpty(path_directory))
                            {
                                // At the top level path_directory is empty, so a single backslash
                                // is put in front of the subfolder name.
                                pathdir = @"\" + dir.Name;
                            }
                            else
                            {
                                pathdir = path_directory + @"\" + dir.Name;
                            }

                            //Lancement de la méthode pour le dossier interne

                            Update_sous_dossier_Archive_Cloud(pathdir);
                        }
                    }
                }
                else
                {
                    erreur_replication_archive = create_result;
                }
            }
            catch(Exception ex)
            {
                // Rethrown so Replication_Dossier_Archive can turn a WebException into the FTP
                // status text.
                throw ex;
            }
        }

        /// <summary>
        /// Lowercases the name and removes every ".zip", ".gz" and ".cr", wherever they occur and
        /// not only at the end. Example: "Backup.ZIP.cr" gives "backup". ".rar" is kept, so local
        /// x.rar matches remote x.rar.cr.
        /// </summary>
        private string NormeNomFichier(string nomfichier)
        {
            return nomfichier.ToLower().Replace(".zip", "").Replace(".gz", "").Replace(".cr", "");
        }

        /// <summary>
        /// Encrypts and uploads one archive file and returns the upload result, or "" when the file
        /// was skipped. The attributes must be exactly Archive or exactly Normal, so a read-only or
        /// hidden file is skipped.
        /// </summary>
        private string Upload_FTP_Fichier_Archive(FileInfo file, string path_local, string sous_rep_cloud, string iteration, string maxIteration)
        {
            string result = "";

            // Equality tests: a file with Archive plus any other attribute fails both tests.
            if (file.Attributes == FileAttributes.Archive || file.Attributes == FileAttributes.Normal) // Normal : fichier sans attribut Archive (Mono)
            {
                // Case-sensitive extension test, so ".ZIP" is skipped.
                if ((file.Extension == ".zip") || (file.Extension == ".rar") || (file.Extension == ".gz"))
                {
                    if (Cryptage_fichier(file, path_local))
                    {
                        SetLabel("Upload FTP du fichier : " + file.Name + " - " + iteration + "/" + maxIteration);
                        result = Ftp_Upload_archive(file.Name, sous_rep_cloud, iteration, maxIteration);
                    }
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// One entry from the FTP listing, as used by Ftp_supprimer_ancienne_version.
        /// </summary>
        public class FileCloud
        {
            public string Name { get; set; }
            /// <summary>
            /// Stays DateTime.MinValue when no date could be parsed from the name, so the file
            /// counts as older than any limit.
            /// </summary>
            public DateTime Date { get; set; }

        }

        /// <summary>
        /// These signatures are used with BeginInvoke. The object arrays passed must match their
        /// parameters in count, order and type, because the arguments are checked only at run time.
        /// </summary>
        public delegate void MyDelegate(int id_catalogue, string catalogue, string pbdd_NomSauvegarde, bool pbdd_Backup, bool pbdd_CompressionOK, bool pbdd_CryptageOK, string pbdd_Ftp_upload, string pbdd_copie_locale);
        public delegate void MyDelegateArchive(string retour_sauv_archive);
        public delegate void MyDelegateDossier(bool dossier_RetourCompression, bool dossier_RetourCryptage, string dossier_RetourFtp_upload, string dossier_RetourCopie_locale);
        public delegate void MyDelegateJournal(string retour_sauv_journal);
        private delegate void SetInfoBulleCallback(string text);
        private delegate void SetLabelCallback(string text);
        private delegate void SetpBarVisibleCallback(bool pBarVisible);
    }
}
