namespace sauv_bd
{
    partial class Decrypt_local_Form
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
            this.label_fichier = new System.Windows.Forms.Label();
            this.textBox_fichier = new System.Windows.Forms.TextBox();
            this.button_parcourir = new System.Windows.Forms.Button();
            this.button_decrypter = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_fichier
            // 
            this.label_fichier.AutoSize = true;
            this.label_fichier.Location = new System.Drawing.Point(12, 18);
            this.label_fichier.TabIndex = 0;
            this.label_fichier.Text = "Fichier crypté :";
            this.label_fichier.Name = "label_fichier";
            // 
            // textBox_fichier
            // 
            this.textBox_fichier.Location = new System.Drawing.Point(100, 15);
            this.textBox_fichier.Size = new System.Drawing.Size(280, 20);
            this.textBox_fichier.TabIndex = 1;
            this.textBox_fichier.Name = "textBox_fichier";
            // 
            // button_parcourir
            // 
            this.button_parcourir.Location = new System.Drawing.Point(390, 13);
            this.button_parcourir.Size = new System.Drawing.Size(90, 25);
            this.button_parcourir.TabIndex = 2;
            this.button_parcourir.Text = "Parcourir...";
            this.button_parcourir.UseVisualStyleBackColor = true;
            this.button_parcourir.Name = "button_parcourir";
            this.button_parcourir.Click += new System.EventHandler(this.Button_parcourir_Click);
            // 
            // button_decrypter
            // 
            this.button_decrypter.Location = new System.Drawing.Point(390, 45);
            this.button_decrypter.Size = new System.Drawing.Size(90, 25);
            this.button_decrypter.TabIndex = 3;
            this.button_decrypter.Text = "Décrypter";
            this.button_decrypter.UseVisualStyleBackColor = true;
            this.button_decrypter.Name = "button_decrypter";
            this.button_decrypter.Click += new System.EventHandler(this.Button_decrypter_Click);
            // 
            // Decrypt_local_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(492, 82);
            this.Controls.Add(this.button_decrypter);
            this.Controls.Add(this.button_parcourir);
            this.Controls.Add(this.textBox_fichier);
            this.Controls.Add(this.label_fichier);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Name = "Decrypt_local_Form";
            this.Text = "Décrypter un fichier local";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label_fichier;
        private System.Windows.Forms.TextBox textBox_fichier;
        private System.Windows.Forms.Button button_parcourir;
        private System.Windows.Forms.Button button_decrypter;
    }
}
