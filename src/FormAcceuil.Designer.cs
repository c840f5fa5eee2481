namespace sauv_bd
{
    partial class FormAcceuil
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAcceuil));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.params_toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.fichierLocalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fichierServeurFTPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.maj_toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.maj_dispo_toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.sauv_button1 = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column_date = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Etat = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_raison = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label1_upload = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.backgroundWorker_FTP = new System.ComponentModel.BackgroundWorker();
            this.Journal_button = new System.Windows.Forms.Button();
            this.Stop_button = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.progressBar_upload = new System.Windows.Forms.ProgressBar();
            this.label_info_prochaine_sauvegarde = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 180000;
            this.timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "SAUVEGARDE AUTO";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.NotifyIcon1_MouseClick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.params_toolStripButton1,
            this.toolStripDropDownButton1,
            this.maj_toolStripButton1,
            this.maj_dispo_toolStripButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(557, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // params_toolStripButton1
            // 
            this.params_toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.params_toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("params_toolStripButton1.Image")));
            this.params_toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.params_toolStripButton1.Name = "params_toolStripButton1";
            this.params_toolStripButton1.Size = new System.Drawing.Size(70, 22);
            this.params_toolStripButton1.Text = "Paramétres";
            this.params_toolStripButton1.Click += new System.EventHandler(this.Params_ToolStripButton1_Click);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fichierLocalToolStripMenuItem,
            this.fichierServeurFTPToolStripMenuItem});
            this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(71, 22);
            this.toolStripDropDownButton1.Text = "Décrypter";
            // 
            // fichierLocalToolStripMenuItem
            // 
            this.fichierLocalToolStripMenuItem.Name = "fichierLocalToolStripMenuItem";
            this.fichierLocalToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.fichierLocalToolStripMenuItem.Text = "Fichier local";
            this.fichierLocalToolStripMenuItem.Click += new System.EventHandler(this.Decrypt_Button_Click);
            // 
            // fichierServeurFTPToolStripMenuItem
            // 
            this.fichierServeurFTPToolStripMenuItem.Name = "fichierServeurFTPToolStripMenuItem";
            this.fichierServeurFTPToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.fichierServeurFTPToolStripMenuItem.Text = "Fichier serveur FTP";
            this.fichierServeurFTPToolStripMenuItem.Click += new System.EventHandler(this.Decrypt_FTP_Button_Click);
            // 
            // maj_toolStripButton1
            // 
            this.maj_toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.maj_toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("maj_toolStripButton1.Image")));
            this.maj_toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.maj_toolStripButton1.Name = "maj_toolStripButton1";
            this.maj_toolStripButton1.Size = new System.Drawing.Size(69, 22);
            this.maj_toolStripButton1.Text = "Mise à jour";
            this.maj_toolStripButton1.Click += new System.EventHandler(this.Maj_ToolStripButton1_Click);
            // 
            // maj_dispo_toolStripButton1
            // 
            this.maj_dispo_toolStripButton1.BackColor = System.Drawing.Color.OrangeRed;
            this.maj_dispo_toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("maj_dispo_toolStripButton1.Image")));
            this.maj_dispo_toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.maj_dispo_toolStripButton1.Name = "maj_dispo_toolStripButton1";
            this.maj_dispo_toolStripButton1.Size = new System.Drawing.Size(147, 24);
            this.maj_dispo_toolStripButton1.Text = "Mise à jour disponible";
            this.maj_dispo_toolStripButton1.Visible = false;
            this.maj_dispo_toolStripButton1.Click += new System.EventHandler(this.Maj_ToolStripButton1_Click);
            // 
            // sauv_button1
            // 
            this.sauv_button1.Location = new System.Drawing.Point(13, 29);
            this.sauv_button1.Margin = new System.Windows.Forms.Padding(4);
            this.sauv_button1.Name = "sauv_button1";
            this.sauv_button1.Size = new System.Drawing.Size(121, 28);
            this.sauv_button1.TabIndex = 5;
            this.sauv_button1.Text = "Sauvegarde";
            this.sauv_button1.UseVisualStyleBackColor = true;
            this.sauv_button1.Click += new System.EventHandler(this.Sauv_button1_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ActiveCaption;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_date,
            this.Etat,
            this.Column_raison});
            this.dataGridView1.Location = new System.Drawing.Point(4, 126);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(541, 292);
            this.dataGridView1.TabIndex = 6;
            // 
            // Column_date
            // 
            this.Column_date.HeaderText = "Date";
            this.Column_date.Name = "Column_date";
            this.Column_date.Width = 150;
            // 
            // Etat
            // 
            this.Etat.HeaderText = "Etat";
            this.Etat.Name = "Etat";
            this.Etat.Width = 150;
            // 
            // Column_raison
            // 
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.Column_raison.DefaultCellStyle = dataGridViewCellStyle1;
            this.Column_raison.HeaderText = "Raison";
            this.Column_raison.Name = "Column_raison";
            this.Column_raison.Width = 800;
            // 
            // label1_upload
            // 
            this.label1_upload.BackColor = System.Drawing.Color.Transparent;
            this.label1_upload.Location = new System.Drawing.Point(141, 30);
            this.label1_upload.Name = "label1_upload";
            this.label1_upload.Size = new System.Drawing.Size(416, 16);
            this.label1_upload.TabIndex = 10;
            this.label1_upload.Visible = false;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(256, 47);
            this.progressBar1.MarqueeAnimationSpeed = 50;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(289, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 9;
            this.progressBar1.Visible = false;
            // 
            // Journal_button
            // 
            this.Journal_button.Location = new System.Drawing.Point(13, 62);
            this.Journal_button.Margin = new System.Windows.Forms.Padding(4);
            this.Journal_button.Name = "Journal_button";
            this.Journal_button.Size = new System.Drawing.Size(121, 28);
            this.Journal_button.TabIndex = 11;
            this.Journal_button.Text = "Journal ";
            this.Journal_button.UseVisualStyleBackColor = true;
            this.Journal_button.Click += new System.EventHandler(this.Journal_button_Click);
            // 
            // Stop_button
            // 
            this.Stop_button.Location = new System.Drawing.Point(164, 47);
            this.Stop_button.Margin = new System.Windows.Forms.Padding(4);
            this.Stop_button.Name = "Stop_button";
            this.Stop_button.Size = new System.Drawing.Size(85, 23);
            this.Stop_button.TabIndex = 12;
            this.Stop_button.Text = "Annuler";
            this.Stop_button.UseVisualStyleBackColor = true;
            this.Stop_button.Visible = false;
            this.Stop_button.Click += new System.EventHandler(this.Stop_button_Click);
            // 
            // timer2
            // 
            this.timer2.Enabled = true;
            this.timer2.Interval = 60000;
            this.timer2.Tick += new System.EventHandler(this.Timer2_Tick);
            // 
            // progressBar_upload
            // 
            this.progressBar_upload.Location = new System.Drawing.Point(256, 74);
            this.progressBar_upload.Name = "progressBar_upload";
            this.progressBar_upload.Size = new System.Drawing.Size(289, 14);
            this.progressBar_upload.TabIndex = 13;
            this.progressBar_upload.Visible = false;
            // 
            // label_info_prochaine_sauvegarde
            // 
            this.label_info_prochaine_sauvegarde.AutoSize = true;
            this.label_info_prochaine_sauvegarde.Location = new System.Drawing.Point(13, 108);
            this.label_info_prochaine_sauvegarde.Name = "label_info_prochaine_sauvegarde";
            this.label_info_prochaine_sauvegarde.Size = new System.Drawing.Size(128, 13);
            this.label_info_prochaine_sauvegarde.TabIndex = 14;
            this.label_info_prochaine_sauvegarde.Text = "Prochaine sauvegarde le:";
            // 
            // FormAcceuil
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.ClientSize = new System.Drawing.Size(557, 429);
            this.Controls.Add(this.label_info_prochaine_sauvegarde);
            this.Controls.Add(this.progressBar_upload);
            this.Controls.Add(this.Stop_button);
            this.Controls.Add(this.Journal_button);
            this.Controls.Add(this.label1_upload);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.sauv_button1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "FormAcceuil";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAccueil_FormClosing);
            this.Load += new System.EventHandler(this.FormAccueil_Load);
            this.SizeChanged += new System.EventHandler(this.FormAccueil_SizeChanged);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Timer timer1;

        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton params_toolStripButton1;
        private System.Windows.Forms.Button sauv_button1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_date;
        private System.Windows.Forms.DataGridViewTextBoxColumn Etat;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_raison;
        private System.Windows.Forms.Label label1_upload;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.ComponentModel.BackgroundWorker backgroundWorker_FTP;
        private System.Windows.Forms.Button Journal_button;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem fichierLocalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fichierServeurFTPToolStripMenuItem;
        private System.Windows.Forms.Button Stop_button;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStripButton maj_toolStripButton1;
        private System.Windows.Forms.ToolStripButton maj_dispo_toolStripButton1;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.ProgressBar progressBar_upload;
        private System.Windows.Forms.Label label_info_prochaine_sauvegarde;
    }
}
