/*
 * Holds the backup settings in public static fields named exactly like the fields of
 * Parametres_sauvegarde and copies values between the two by reflection. The static constructor
 * fills them with the defaults, Charger_fichier_configuration replaces them from the XML file, and
 * other classes read them directly. The form shows these values on Load and lets the user edit the
 * catalogue list. On OK it writes the controls back into the statics and saves both the settings
 * and the catalogue names to their XML files.
 */
using sauv_bd.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace sauv_bd
{
    /// <summary>
    /// Paramètres de la sauvegarde (configuration_sauvBd.xml) et liste des catalogues (Liste_catalogue_sauvBd.xml).
    /// </summary>
    public partial class Form_param : Form
    {
        public static bool backup_ponctuel, break_period, sauvegarde_bdd, sauvegarde_dossier, sauvegarde_ftp, sauvegarde_local, debug_log_detail;
        public static int backup_interval, backup_nbJourSuppr;
        public static DateTime break_debut_periode, break_fin_periode;
        public static string bdd_serveur, bdd_instance, bdd_catalog_sec, chemin_dossier, dossier_nomSauv, path, serveurFTP, login, password, sousrep;

        static Form_param()
        {
            Appliquer(new Parametres_sauvegarde());
        }

        public Form_param()
        {
            InitializeComponent();
            Load += Form_param_Load;
        }

        // Copie des champs de même nom : fichier -> champs statiques
        private static void Appliquer(Parametres_sauvegarde parametres)
        {
            // Each public instance field of Parametres_sauvegarde needs a static field of the same
            // name and type here; otherwise GetField gives null, or SetValue rejects the value,
            // and an exception is thrown.
            foreach (FieldInfo champ in typeof(Parametres_sauvegarde).GetFields())
            {
                // A null target is how FieldInfo.SetValue writes a static field.
                typeof(Form_param).GetField(champ.Name).SetValue(null, champ.GetValue(parametres));
            }
        }

        public static void Charger_fichier_configuration()
        {
            // When deserialisation gives null, the values already in place are kept, which are at
            // least the defaults.
            Parametres_sauvegarde parametres = XML_Utils.DeserializeToObject<Parametres_sauvegarde>(FormAcceuil.file_conf);
            if (parametres != null)
            {
                Appliquer(parametres);
            }
        }

        private void Form_param_Load(object sender, EventArgs e)
        {
            checkBox_backup_ponctuel.Checked = backup_ponctuel;
            // Clamped to 1..168 before assignment, so a stored 0 shows as 1 and 200 as 168.
            numericUpDown_backup_interval.Value = Math.Max(1, Math.Min(168, backup_interval));
            checkBox_break_period.Checked = break_period;
            // Only the time of day is kept, placed on today's date.
            dateTimePicker_debut.Value = DateTime.Today + break_debut_periode.TimeOfDay;
            dateTimePicker_fin.Value = DateTime.Today + break_fin_periode.TimeOfDay;
            checkBox_sauvegarde_bdd.Checked = sauvegarde_bdd;
            textBox_bdd_serveur.Text = bdd_serveur;
            textBox_bdd_instance.Text = bdd_instance;
            textBox_bdd_catalog_sec.Text = bdd_catalog_sec;
            checkBox_sauvegarde_dossier.Checked = sauvegarde_dossier;
            textBox_chemin_dossier.Text = chemin_dossier;
            textBox_dossier_nomSauv.Text = dossier_nomSauv;
            checkBox_sauvegarde_ftp.Checked = sauvegarde_ftp;
            textBox_serveurFTP.Text = serveurFTP;
            textBox_login.Text = login;
            textBox_password.Text = password;
            textBox_sousrep.Text = sousrep;
            checkBox_sauvegarde_local.Checked = sauvegarde_local;
            textBox_path.Text = path;
            // Clamped to 0..3650, so a stored -5 shows as 0.
            numericUpDown_nbJourSuppr.Value = Math.Max(0, Math.Min(3650, backup_nbJourSuppr));
            checkBox_debug_log_detail.Checked = debug_log_detail;

            // When deserialisation gives null, the list box starts empty.
            List<Catalogue> catalogues = XML_Utils.DeserializeToObject<List<Catalogue>>(FormAcceuil.file_Liste_catalogue) ?? new List<Catalogue>();
            listBox_catalogues.Items.AddRange(catalogues.Select(c => (object)c.Nom).ToArray());
        }

        private void Button_ajouter_Click(object sender, EventArgs e)
        {
            // Blank entries are ignored; duplicates are not checked.
            if (textBox_catalogue.Text.Trim().Length > 0)
            {
                listBox_catalogues.Items.Add(textBox_catalogue.Text.Trim());
                textBox_catalogue.Clear();
            }
        }

        private void Button_supprimer_Click(object sender, EventArgs e)
        {
            if (listBox_catalogues.SelectedIndex >= 0)
            {
                listBox_catalogues.Items.RemoveAt(listBox_catalogues.SelectedIndex);
            }
        }

        private void Button_ok_Click(object sender, EventArgs e)
        {
            backup_ponctuel = checkBox_backup_ponctuel.Checked;
            backup_interval = (int)numericUpDown_backup_interval.Value;
            break_period = checkBox_break_period.Checked;
            // Stored with the picker's full date and time, though Form_param_Load reuses only the
            // time of day.
            break_debut_periode = dateTimePicker_debut.Value;
            break_fin_periode = dateTimePicker_fin.Value;
            sauvegarde_bdd = checkBox_sauvegarde_bdd.Checked;
            bdd_serveur = textBox_bdd_serveur.Text.Trim();
            bdd_instance = textBox_bdd_instance.Text.Trim();
            bdd_catalog_sec = textBox_bdd_catalog_sec.Text.Trim();
            sauvegarde_dossier = checkBox_sauvegarde_dossier.Checked;
            chemin_dossier = textBox_chemin_dossier.Text.Trim();
            dossier_nomSauv = textBox_dossier_nomSauv.Text.Trim();
            sauvegarde_ftp = checkBox_sauvegarde_ftp.Checked;
            serveurFTP = textBox_serveurFTP.Text.Trim();
            login = textBox_login.Text.Trim();
            // Unlike the other text fields, the password is not trimmed, so leading and trailing
            // spaces are kept.
            password = textBox_password.Text;
            sousrep = textBox_sousrep.Text.Trim();
            sauvegarde_local = checkBox_sauvegarde_local.Checked;
            path = textBox_path.Text.Trim();
            // Copier_fichier ajoute le nom du fichier au dossier
            if (path.Length > 0 && !path.EndsWith("\\") && !path.EndsWith("/"))
            {
                // For example, "D:\sauv" becomes "D:\sauv\" on Windows, where
                // DirectorySeparatorChar is a backslash.
                path += Path.DirectorySeparatorChar;
            }
            backup_nbJourSuppr = (int)numericUpDown_nbJourSuppr.Value;
            debug_log_detail = checkBox_debug_log_detail.Checked;

            Parametres_sauvegarde parametres = new Parametres_sauvegarde();
            // The reverse of Appliquer: each static value is copied into a new instance so that
            // XmlSerializer can write it.
            foreach (FieldInfo champ in typeof(Parametres_sauvegarde).GetFields())
            {
                champ.SetValue(parametres, typeof(Form_param).GetField(champ.Name).GetValue(null));
            }
            XML_Utils.SerializeObject(parametres, FormAcceuil.file_conf);
            // Every list box item is a string added by Load or Button_ajouter_Click, so
            // Cast<string> cannot fail.
            XML_Utils.SerializeObject(listBox_catalogues.Items.Cast<string>().Select(nom => new Catalogue { Nom = nom }).ToList(), FormAcceuil.file_Liste_catalogue);

            // Setting DialogResult closes the form when it is shown modally and returns OK to the
            // caller.
            DialogResult = DialogResult.OK;
        }
    }
}
