namespace sauv_bd
{
    partial class Mdp_admin_Form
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
            this.label_mdp = new System.Windows.Forms.Label();
            this.textBox_mdp = new System.Windows.Forms.TextBox();
            this.button_ok = new System.Windows.Forms.Button();
            this.button_annuler = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_mdp
            // 
            this.label_mdp.AutoSize = true;
            this.label_mdp.Location = new System.Drawing.Point(12, 18);
            this.label_mdp.TabIndex = 0;
            this.label_mdp.Text = "Mot de passe administrateur :";
            this.label_mdp.Name = "label_mdp";
            // 
            // textBox_mdp
            // 
            this.textBox_mdp.Location = new System.Drawing.Point(170, 15);
            this.textBox_mdp.Size = new System.Drawing.Size(150, 20);
            this.textBox_mdp.TabIndex = 1;
            this.textBox_mdp.PasswordChar = '*';
            this.textBox_mdp.Name = "textBox_mdp";
            // 
            // button_ok
            // 
            this.button_ok.Location = new System.Drawing.Point(130, 48);
            this.button_ok.Size = new System.Drawing.Size(90, 25);
            this.button_ok.TabIndex = 2;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Name = "button_ok";
            this.button_ok.Click += new System.EventHandler(this.Button_ok_Click);
            // 
            // button_annuler
            // 
            this.button_annuler.Location = new System.Drawing.Point(230, 48);
            this.button_annuler.Size = new System.Drawing.Size(90, 25);
            this.button_annuler.TabIndex = 3;
            this.button_annuler.Text = "Annuler";
            this.button_annuler.UseVisualStyleBackColor = true;
            this.button_annuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_annuler.Name = "button_annuler";
            // 
            // Mdp_admin_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(334, 85);
            this.Controls.Add(this.button_annuler);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.textBox_mdp);
            this.Controls.Add(this.label_mdp);
            this.AcceptButton = this.button_ok;
            this.CancelButton = this.button_annuler;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Name = "Mdp_admin_Form";
            this.Text = "Administrateur";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label_mdp;
        private System.Windows.Forms.TextBox textBox_mdp;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.Button button_annuler;
    }
}
