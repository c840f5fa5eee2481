namespace sauv_bd
{
    partial class Decrypt_ftp_Form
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
            this.label_fichiers = new System.Windows.Forms.Label();
            this.listBox_fichiers = new System.Windows.Forms.ListBox();
            this.label_dossier = new System.Windows.Forms.Label();
            this.textBox_dossier = new System.Windows.Forms.TextBox();
            this.button_telecharger = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_fichiers
            // 
            this.label_fichiers.AutoSize = true;
            this.label_fichiers.Location = new System.Drawing.Point(12, 12);
            this.label_fichiers.TabIndex = 0;
            this.label_fichiers.Text = "Fichiers du serveur FTP :";
            this.label_fichiers.Name = "label_fichiers";
            // 
            // listBox_fichiers
            // 
            this.listBox_fichiers.FormattingEnabled = true;
            this.listBox_fichiers.Location = new System.Drawing.Point(12, 30);
            this.listBox_fichiers.Size = new System.Drawing.Size(460, 160);
            this.listBox_fichiers.TabIndex = 1;
            this.listBox_fichiers.Name = "listBox_fichiers";
            // 
            // label_dossier
            // 
            this.label_dossier.AutoSize = true;
            this.label_dossier.Location = new System.Drawing.Point(12, 203);
            this.label_dossier.TabIndex = 2;
            this.label_dossier.Text = "Dossier de destination :";
            this.label_dossier.Name = "label_dossier";
            // 
            // textBox_dossier
            // 
            this.textBox_dossier.Location = new System.Drawing.Point(150, 200);
            this.textBox_dossier.Size = new System.Drawing.Size(322, 20);
            this.textBox_dossier.TabIndex = 3;
            this.textBox_dossier.Name = "textBox_dossier";
            // 
            // button_telecharger
            // 
            this.button_telecharger.Location = new System.Drawing.Point(302, 230);
            this.button_telecharger.Size = new System.Drawing.Size(170, 25);
            this.button_telecharger.TabIndex = 4;
            this.button_telecharger.Text = "Télécharger et décrypter";
            this.button_telecharger.UseVisualStyleBackColor = true;
            this.button_telecharger.Name = "button_telecharger";
            this.button_telecharger.Click += new System.EventHandler(this.Button_telecharger_Click);
            // 
            // Decrypt_ftp_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 267);
            this.Controls.Add(this.button_telecharger);
            this.Controls.Add(this.textBox_dossier);
            this.Controls.Add(this.label_dossier);
            this.Controls.Add(this.listBox_fichiers);
            this.Controls.Add(this.label_fichiers);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Name = "Decrypt_ftp_Form";
            this.Text = "Décrypter un fichier du serveur FTP";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label_fichiers;
        private System.Windows.Forms.ListBox listBox_fichiers;
        private System.Windows.Forms.Label label_dossier;
        private System.Windows.Forms.TextBox textBox_dossier;
        private System.Windows.Forms.Button button_telecharger;
    }
}
