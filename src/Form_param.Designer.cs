namespace sauv_bd
{
    partial class Form_param
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBox_backup_ponctuel = new System.Windows.Forms.CheckBox();
            this.label_interval = new System.Windows.Forms.Label();
            this.numericUpDown_backup_interval = new System.Windows.Forms.NumericUpDown();
            this.checkBox_break_period = new System.Windows.Forms.CheckBox();
            this.dateTimePicker_debut = new System.Windows.Forms.DateTimePicker();
            this.label_a = new System.Windows.Forms.Label();
            this.dateTimePicker_fin = new System.Windows.Forms.DateTimePicker();
            this.checkBox_sauvegarde_bdd = new System.Windows.Forms.CheckBox();
            this.label_serveur = new System.Windows.Forms.Label();
            this.textBox_bdd_serveur = new System.Windows.Forms.TextBox();
            this.label_instance = new System.Windows.Forms.Label();
            this.textBox_bdd_instance = new System.Windows.Forms.TextBox();
            this.label_catalog_sec = new System.Windows.Forms.Label();
            this.textBox_bdd_catalog_sec = new System.Windows.Forms.TextBox();
            this.label_catalogues = new System.Windows.Forms.Label();
            this.listBox_catalogues = new System.Windows.Forms.ListBox();
            this.textBox_catalogue = new System.Windows.Forms.TextBox();
            this.button_ajouter = new System.Windows.Forms.Button();
            this.button_supprimer = new System.Windows.Forms.Button();
            this.checkBox_sauvegarde_dossier = new System.Windows.Forms.CheckBox();
            this.label_chemin_dossier = new System.Windows.Forms.Label();
            this.textBox_chemin_dossier = new System.Windows.Forms.TextBox();
            this.label_dossier_nomSauv = new System.Windows.Forms.Label();
            this.textBox_dossier_nomSauv = new System.Windows.Forms.TextBox();
            this.checkBox_sauvegarde_ftp = new System.Windows.Forms.CheckBox();
            this.label_serveurFTP = new System.Windows.Forms.Label();
            this.textBox_serveurFTP = new System.Windows.Forms.TextBox();
            this.label_sousrep = new System.Windows.Forms.Label();
            this.textBox_sousrep = new System.Windows.Forms.TextBox();
            this.label_login = new System.Windows.Forms.Label();
            this.textBox_login = new System.Windows.Forms.TextBox();
            this.label_password = new System.Windows.Forms.Label();
            this.textBox_password = new System.Windows.Forms.TextBox();
            this.checkBox_sauvegarde_local = new System.Windows.Forms.CheckBox();
            this.label_path = new System.Windows.Forms.Label();
            this.textBox_path = new System.Windows.Forms.TextBox();
            this.label_nbJourSuppr = new System.Windows.Forms.Label();
            this.numericUpDown_nbJourSuppr = new System.Windows.Forms.NumericUpDown();
            this.checkBox_debug_log_detail = new System.Windows.Forms.CheckBox();
            this.button_ok = new System.Windows.Forms.Button();
            this.button_annuler = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_backup_interval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_nbJourSuppr)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBox_backup_ponctuel
            // 
            this.checkBox_backup_ponctuel.AutoSize = true;
            this.checkBox_backup_ponctuel.Location = new System.Drawing.Point(12, 12);
            this.checkBox_backup_ponctuel.TabIndex = 0;
            this.checkBox_backup_ponctuel.Text = "Sauvegarde ponctuelle (pas de sauvegarde programmée)";
            this.checkBox_backup_ponctuel.UseVisualStyleBackColor = true;
            this.checkBox_backup_ponctuel.Name = "checkBox_backup_ponctuel";
            // 
            // label_interval
            // 
            this.label_interval.AutoSize = true;
            this.label_interval.Location = new System.Drawing.Point(12, 41);
            this.label_interval.TabIndex = 1;
            this.label_interval.Text = "Intervalle entre deux sauvegardes (heures) :";
            this.label_interval.Name = "label_interval";
            // 
            // numericUpDown_backup_interval
            // 
            this.numericUpDown_backup_interval.Location = new System.Drawing.Point(300, 38);
            this.numericUpDown_backup_interval.Minimum = new decimal(new int[] {1, 0, 0, 0});
            this.numericUpDown_backup_interval.Maximum = new decimal(new int[] {168, 0, 0, 0});
            this.numericUpDown_backup_interval.Size = new System.Drawing.Size(70, 20);
            this.numericUpDown_backup_interval.TabIndex = 2;
            this.numericUpDown_backup_interval.Name = "numericUpDown_backup_interval";
            // 
            // checkBox_break_period
            // 
            this.checkBox_break_period.AutoSize = true;
            this.checkBox_break_period.Location = new System.Drawing.Point(12, 64);
            this.checkBox_break_period.TabIndex = 3;
            this.checkBox_break_period.Text = "Période de temps mort de";
            this.checkBox_break_period.UseVisualStyleBackColor = true;
            this.checkBox_break_period.Name = "checkBox_break_period";
            // 
            // dateTimePicker_debut
            // 
            this.dateTimePicker_debut.CustomFormat = "HH:mm";
            this.dateTimePicker_debut.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker_debut.Location = new System.Drawing.Point(200, 62);
            this.dateTimePicker_debut.ShowUpDown = true;
            this.dateTimePicker_debut.Size = new System.Drawing.Size(70, 20);
            this.dateTimePicker_debut.TabIndex = 4;
            this.dateTimePicker_debut.Name = "dateTimePicker_debut";
            // 
            // label_a
            // 
            this.label_a.AutoSize = true;
            this.label_a.Location = new System.Drawing.Point(275, 65);
            this.label_a.TabIndex = 5;
            this.label_a.Text = "à";
            this.label_a.Name = "label_a";
            // 
            // dateTimePicker_fin
            // 
            this.dateTimePicker_fin.CustomFormat = "HH:mm";
            this.dateTimePicker_fin.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker_fin.Location = new System.Drawing.Point(295, 62);
            this.dateTimePicker_fin.ShowUpDown = true;
            this.dateTimePicker_fin.Size = new System.Drawing.Size(70, 20);
            this.dateTimePicker_fin.TabIndex = 6;
            this.dateTimePicker_fin.Name = "dateTimePicker_fin";
            // 
            // checkBox_sauvegarde_bdd
            // 
            this.checkBox_sauvegarde_bdd.AutoSize = true;
            this.checkBox_sauvegarde_bdd.Location = new System.Drawing.Point(12, 90);
            this.checkBox_sauvegarde_bdd.TabIndex = 7;
            this.checkBox_sauvegarde_bdd.Text = "Sauvegarde des bases de données";
            this.checkBox_sauvegarde_bdd.UseVisualStyleBackColor = true;
            this.checkBox_sauvegarde_bdd.Name = "checkBox_sauvegarde_bdd";
            // 
            // label_serveur
            // 
            this.label_serveur.AutoSize = true;
            this.label_serveur.Location = new System.Drawing.Point(12, 119);
            this.label_serveur.TabIndex = 8;
            this.label_serveur.Text = "Serveur SQL :";
            this.label_serveur.Name = "label_serveur";
            // 
            // textBox_bdd_serveur
            // 
            this.textBox_bdd_serveur.Location = new System.Drawing.Point(150, 116);
            this.textBox_bdd_serveur.Size = new System.Drawing.Size(140, 20);
            this.textBox_bdd_serveur.TabIndex = 9;
            this.textBox_bdd_serveur.Name = "textBox_bdd_serveur";
            // 
            // label_instance
            // 
            this.label_instance.AutoSize = true;
            this.label_instance.Location = new System.Drawing.Point(300, 119);
            this.label_instance.TabIndex = 10;
            this.label_instance.Text = "Instance :";
            this.label_instance.Name = "label_instance";
            // 
            // textBox_bdd_instance
            // 
            this.textBox_bdd_instance.Location = new System.Drawing.Point(370, 116);
            this.textBox_bdd_instance.Size = new System.Drawing.Size(120, 20);
            this.textBox_bdd_instance.TabIndex = 11;
            this.textBox_bdd_instance.Name = "textBox_bdd_instance";
            // 
            // label_catalog_sec
            // 
            this.label_catalog_sec.AutoSize = true;
            this.label_catalog_sec.Location = new System.Drawing.Point(12, 145);
            this.label_catalog_sec.TabIndex = 12;
            this.label_catalog_sec.Text = "Catalogue secondaire :";
            this.label_catalog_sec.Name = "label_catalog_sec";
            // 
            // textBox_bdd_catalog_sec
            // 
            this.textBox_bdd_catalog_sec.Location = new System.Drawing.Point(150, 142);
            this.textBox_bdd_catalog_sec.Size = new System.Drawing.Size(140, 20);
            this.textBox_bdd_catalog_sec.TabIndex = 13;
            this.textBox_bdd_catalog_sec.Name = "textBox_bdd_catalog_sec";
            // 
            // label_catalogues
            // 
            this.label_catalogues.AutoSize = true;
            this.label_catalogues.Location = new System.Drawing.Point(12, 171);
            this.label_catalogues.TabIndex = 14;
            this.label_catalogues.Text = "Catalogues (dans l'ordre des sauvegardes) :";
            this.label_catalogues.Name = "label_catalogues";
            // 
            // listBox_catalogues
            // 
            this.listBox_catalogues.FormattingEnabled = true;
            this.listBox_catalogues.Location = new System.Drawing.Point(12, 190);
            this.listBox_catalogues.Size = new System.Drawing.Size(250, 82);
            this.listBox_catalogues.TabIndex = 15;
            this.listBox_catalogues.Name = "listBox_catalogues";
            // 
            // textBox_catalogue
            // 
            this.textBox_catalogue.Location = new System.Drawing.Point(270, 190);
            this.textBox_catalogue.Size = new System.Drawing.Size(220, 20);
            this.textBox_catalogue.TabIndex = 16;
            this.textBox_catalogue.Name = "textBox_catalogue";
            // 
            // button_ajouter
            // 
            this.button_ajouter.Location = new System.Drawing.Point(270, 216);
            this.button_ajouter.Size = new System.Drawing.Size(90, 25);
            this.button_ajouter.TabIndex = 17;
            this.button_ajouter.Text = "Ajouter";
            this.button_ajouter.UseVisualStyleBackColor = true;
            this.button_ajouter.Name = "button_ajouter";
            this.button_ajouter.Click += new System.EventHandler(this.Button_ajouter_Click);
            // 
            // button_supprimer
            // 
            this.button_supprimer.Location = new System.Drawing.Point(370, 216);
            this.button_supprimer.Size = new System.Drawing.Size(90, 25);
            this.button_supprimer.TabIndex = 18;
            this.button_supprimer.Text = "Supprimer";
            this.button_supprimer.UseVisualStyleBackColor = true;
            this.button_supprimer.Name = "button_supprimer";
            this.button_supprimer.Click += new System.EventHandler(this.Button_supprimer_Click);
            // 
            // checkBox_sauvegarde_dossier
            // 
            this.checkBox_sauvegarde_dossier.AutoSize = true;
            this.checkBox_sauvegarde_dossier.Location = new System.Drawing.Point(12, 280);
            this.checkBox_sauvegarde_dossier.TabIndex = 19;
            this.checkBox_sauvegarde_dossier.Text = "Sauvegarde du dossier";
            this.checkBox_sauvegarde_dossier.UseVisualStyleBackColor = true;
            this.checkBox_sauvegarde_dossier.Name = "checkBox_sauvegarde_dossier";
            // 
            // label_chemin_dossier
            // 
            this.label_chemin_dossier.AutoSize = true;
            this.label_chemin_dossier.Location = new System.Drawing.Point(12, 309);
            this.label_chemin_dossier.TabIndex = 20;
            this.label_chemin_dossier.Text = "Dossier :";
            this.label_chemin_dossier.Name = "label_chemin_dossier";
            // 
            // textBox_chemin_dossier
            // 
            this.textBox_chemin_dossier.Location = new System.Drawing.Point(150, 306);
            this.textBox_chemin_dossier.Size = new System.Drawing.Size(340, 20);
            this.textBox_chemin_dossier.TabIndex = 21;
            this.textBox_chemin_dossier.Name = "textBox_chemin_dossier";
            // 
            // label_dossier_nomSauv
            // 
            this.label_dossier_nomSauv.AutoSize = true;
            this.label_dossier_nomSauv.Location = new System.Drawing.Point(12, 335);
            this.label_dossier_nomSauv.TabIndex = 22;
            this.label_dossier_nomSauv.Text = "Nom de la sauvegarde :";
            this.label_dossier_nomSauv.Name = "label_dossier_nomSauv";
            // 
            // textBox_dossier_nomSauv
            // 
            this.textBox_dossier_nomSauv.Location = new System.Drawing.Point(150, 332);
            this.textBox_dossier_nomSauv.Size = new System.Drawing.Size(140, 20);
            this.textBox_dossier_nomSauv.TabIndex = 23;
            this.textBox_dossier_nomSauv.Name = "textBox_dossier_nomSauv";
            // 
            // checkBox_sauvegarde_ftp
            // 
            this.checkBox_sauvegarde_ftp.AutoSize = true;
            this.checkBox_sauvegarde_ftp.Location = new System.Drawing.Point(12, 358);
            this.checkBox_sauvegarde_ftp.TabIndex = 24;
            this.checkBox_sauvegarde_ftp.Text = "Sauvegarde FTP";
            this.checkBox_sauvegarde_ftp.UseVisualStyleBackColor = true;
            this.checkBox_sauvegarde_ftp.Name = "checkBox_sauvegarde_ftp";
            // 
            // label_serveurFTP
            // 
            this.label_serveurFTP.AutoSize = true;
            this.label_serveurFTP.Location = new System.Drawing.Point(12, 387);
            this.label_serveurFTP.TabIndex = 25;
            this.label_serveurFTP.Text = "Serveur FTP :";
            this.label_serveurFTP.Name = "label_serveurFTP";
            // 
            // textBox_serveurFTP
            // 
            this.textBox_serveurFTP.Location = new System.Drawing.Point(150, 384);
            this.textBox_serveurFTP.Size = new System.Drawing.Size(140, 20);
            this.textBox_serveurFTP.TabIndex = 26;
            this.textBox_serveurFTP.Name = "textBox_serveurFTP";
            // 
            // label_sousrep
            // 
            this.label_sousrep.AutoSize = true;
            this.label_sousrep.Location = new System.Drawing.Point(300, 387);
            this.label_sousrep.TabIndex = 27;
            this.label_sousrep.Text = "Sous-répertoire :";
            this.label_sousrep.Name = "label_sousrep";
            // 
            // textBox_sousrep
            // 
            this.textBox_sousrep.Location = new System.Drawing.Point(400, 384);
            this.textBox_sousrep.Size = new System.Drawing.Size(90, 20);
            this.textBox_sousrep.TabIndex = 28;
            this.textBox_sousrep.Name = "textBox_sousrep";
            // 
            // label_login
            // 
            this.label_login.AutoSize = true;
            this.label_login.Location = new System.Drawing.Point(12, 413);
            this.label_login.TabIndex = 29;
            this.label_login.Text = "Login :";
            this.label_login.Name = "label_login";
            // 
            // textBox_login
            // 
            this.textBox_login.Location = new System.Drawing.Point(150, 410);
            this.textBox_login.Size = new System.Drawing.Size(140, 20);
            this.textBox_login.TabIndex = 30;
            this.textBox_login.Name = "textBox_login";
            // 
            // label_password
            // 
            this.label_password.AutoSize = true;
            this.label_password.Location = new System.Drawing.Point(300, 413);
            this.label_password.TabIndex = 31;
            this.label_password.Text = "Mot de passe :";
            this.label_password.Name = "label_password";
            // 
            // textBox_password
            // 
            this.textBox_password.Location = new System.Drawing.Point(400, 410);
            this.textBox_password.Size = new System.Drawing.Size(90, 20);
            this.textBox_password.TabIndex = 32;
            this.textBox_password.PasswordChar = '*';
            this.textBox_password.Name = "textBox_password";
            // 
            // checkBox_sauvegarde_local
            // 
            this.checkBox_sauvegarde_local.AutoSize = true;
            this.checkBox_sauvegarde_local.Location = new System.Drawing.Point(12, 436);
            this.checkBox_sauvegarde_local.TabIndex = 33;
            this.checkBox_sauvegarde_local.Text = "Copie locale";
            this.checkBox_sauvegarde_local.UseVisualStyleBackColor = true;
            this.checkBox_sauvegarde_local.Name = "checkBox_sauvegarde_local";
            // 
            // label_path
            // 
            this.label_path.AutoSize = true;
            this.label_path.Location = new System.Drawing.Point(12, 465);
            this.label_path.TabIndex = 34;
            this.label_path.Text = "Dossier local :";
            this.label_path.Name = "label_path";
            // 
            // textBox_path
            // 
            this.textBox_path.Location = new System.Drawing.Point(150, 462);
            this.textBox_path.Size = new System.Drawing.Size(340, 20);
            this.textBox_path.TabIndex = 35;
            this.textBox_path.Name = "textBox_path";
            // 
            // label_nbJourSuppr
            // 
            this.label_nbJourSuppr.AutoSize = true;
            this.label_nbJourSuppr.Location = new System.Drawing.Point(12, 491);
            this.label_nbJourSuppr.TabIndex = 36;
            this.label_nbJourSuppr.Text = "Conserver les sauvegardes (jours) :";
            this.label_nbJourSuppr.Name = "label_nbJourSuppr";
            // 
            // numericUpDown_nbJourSuppr
            // 
            this.numericUpDown_nbJourSuppr.Location = new System.Drawing.Point(300, 488);
            this.numericUpDown_nbJourSuppr.Minimum = new decimal(new int[] {0, 0, 0, 0});
            this.numericUpDown_nbJourSuppr.Maximum = new decimal(new int[] {3650, 0, 0, 0});
            this.numericUpDown_nbJourSuppr.Size = new System.Drawing.Size(70, 20);
            this.numericUpDown_nbJourSuppr.TabIndex = 37;
            this.numericUpDown_nbJourSuppr.Name = "numericUpDown_nbJourSuppr";
            // 
            // checkBox_debug_log_detail
            // 
            this.checkBox_debug_log_detail.AutoSize = true;
            this.checkBox_debug_log_detail.Location = new System.Drawing.Point(12, 514);
            this.checkBox_debug_log_detail.TabIndex = 38;
            this.checkBox_debug_log_detail.Text = "Journal détaillé";
            this.checkBox_debug_log_detail.UseVisualStyleBackColor = true;
            this.checkBox_debug_log_detail.Name = "checkBox_debug_log_detail";
            // 
            // button_ok
            // 
            this.button_ok.Location = new System.Drawing.Point(300, 545);
            this.button_ok.Size = new System.Drawing.Size(90, 25);
            this.button_ok.TabIndex = 39;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Name = "button_ok";
            this.button_ok.Click += new System.EventHandler(this.Button_ok_Click);
            // 
            // button_annuler
            // 
            this.button_annuler.Location = new System.Drawing.Point(400, 545);
            this.button_annuler.Size = new System.Drawing.Size(90, 25);
            this.button_annuler.TabIndex = 40;
            this.button_annuler.Text = "Annuler";
            this.button_annuler.UseVisualStyleBackColor = true;
            this.button_annuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_annuler.Name = "button_annuler";
            // 
            // Form_param
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(505, 582);
            this.Controls.Add(this.button_annuler);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.checkBox_debug_log_detail);
            this.Controls.Add(this.numericUpDown_nbJourSuppr);
            this.Controls.Add(this.label_nbJourSuppr);
            this.Controls.Add(this.textBox_path);
            this.Controls.Add(this.label_path);
            this.Controls.Add(this.checkBox_sauvegarde_local);
            this.Controls.Add(this.textBox_password);
            this.Controls.Add(this.label_password);
            this.Controls.Add(this.textBox_login);
            this.Controls.Add(this.label_login);
            this.Controls.Add(this.textBox_sousrep);
            this.Controls.Add(this.label_sousrep);
            this.Controls.Add(this.textBox_serveurFTP);
            this.Controls.Add(this.label_serveurFTP);
            this.Controls.Add(this.checkBox_sauvegarde_ftp);
            this.Controls.Add(this.textBox_dossier_nomSauv);
            this.Controls.Add(this.label_dossier_nomSauv);
            this.Controls.Add(this.textBox_chemin_dossier);
            this.Controls.Add(this.label_chemin_dossier);
            this.Controls.Add(this.checkBox_sauvegarde_dossier);
            this.Controls.Add(this.button_supprimer);
            this.Controls.Add(this.button_ajouter);
            this.Controls.Add(this.textBox_catalogue);
            this.Controls.Add(this.listBox_catalogues);
            this.Controls.Add(this.label_catalogues);
            this.Controls.Add(this.textBox_bdd_catalog_sec);
            this.Controls.Add(this.label_catalog_sec);
            this.Controls.Add(this.textBox_bdd_instance);
            this.Controls.Add(this.label_instance);
            this.Controls.Add(this.textBox_bdd_serveur);
            this.Controls.Add(this.label_serveur);
            this.Controls.Add(this.checkBox_sauvegarde_bdd);
            this.Controls.Add(this.dateTimePicker_fin);
            this.Controls.Add(this.label_a);
            this.Controls.Add(this.dateTimePicker_debut);
            this.Controls.Add(this.checkBox_break_period);
            this.Controls.Add(this.numericUpDown_backup_interval);
            this.Controls.Add(this.label_interval);
            this.Controls.Add(this.checkBox_backup_ponctuel);
            this.AcceptButton = this.button_ok;
            this.CancelButton = this.button_annuler;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Name = "Form_param";
            this.Text = "Paramètres";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_backup_interval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_nbJourSuppr)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBox_backup_ponctuel;
        private System.Windows.Forms.Label label_interval;
        private System.Windows.Forms.NumericUpDown numericUpDown_backup_interval;
        private System.Windows.Forms.CheckBox checkBox_break_period;
        private System.Windows.Forms.DateTimePicker dateTimePicker_debut;
        private System.Windows.Forms.Label label_a;
        private System.Windows.Forms.DateTimePicker dateTimePicker_fin;
        private System.Windows.Forms.CheckBox checkBox_sauvegarde_bdd;
        private System.Windows.Forms.Label label_serveur;
        private System.Windows.Forms.TextBox textBox_bdd_serveur;
        private System.Windows.Forms.Label label_instance;
        private System.Windows.Forms.TextBox textBox_bdd_instance;
        private System.Windows.Forms.Label label_catalog_sec;
        private System.Windows.Forms.TextBox textBox_bdd_catalog_sec;
        private System.Windows.Forms.Label label_catalogues;
        private System.Windows.Forms.ListBox listBox_catalogues;
        private System.Windows.Forms.TextBox textBox_catalogue;
        private System.Windows.Forms.Button button_ajouter;
        private System.Windows.Forms.Button button_supprimer;
        private System.Windows.Forms.CheckBox checkBox_sauvegarde_dossier;
        private System.Windows.Forms.Label label_chemin_dossier;
        private System.Windows.Forms.TextBox textBox_chemin_dossier;
        private System.Windows.Forms.Label label_dossier_nomSauv;
        private System.Windows.Forms.TextBox textBox_dossier_nomSauv;
        private System.Windows.Forms.CheckBox checkBox_sauvegarde_ftp;
        private System.Windows.Forms.Label label_serveurFTP;
        private System.Windows.Forms.TextBox textBox_serveurFTP;
        private System.Windows.Forms.Label label_sousrep;
        private System.Windows.Forms.TextBox textBox_sousrep;
        private System.Windows.Forms.Label label_login;
        private System.Windows.Forms.TextBox textBox_login;
        private System.Windows.Forms.Label label_password;
        private System.Windows.Forms.TextBox textBox_password;
        private System.Windows.Forms.CheckBox checkBox_sauvegarde_local;
        private System.Windows.Forms.Label label_path;
        private System.Windows.Forms.TextBox textBox_path;
        private System.Windows.Forms.Label label_nbJourSuppr;
        private System.Windows.Forms.NumericUpDown numericUpDown_nbJourSuppr;
        private System.Windows.Forms.CheckBox checkBox_debug_log_detail;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.Button button_annuler;
    }
}
