namespace sauv_bd
{
    partial class Alert_Erreur_Form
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
            this.textBox_message = new System.Windows.Forms.TextBox();
            this.button_ok = new System.Windows.Forms.Button();
            this.timer_fermeture = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // textBox_message
            // 
            this.textBox_message.Location = new System.Drawing.Point(12, 12);
            this.textBox_message.Multiline = true;
            this.textBox_message.ReadOnly = true;
            this.textBox_message.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_message.Size = new System.Drawing.Size(460, 160);
            this.textBox_message.TabIndex = 0;
            this.textBox_message.Name = "textBox_message";
            // 
            // button_ok
            // 
            this.button_ok.Location = new System.Drawing.Point(382, 180);
            this.button_ok.Size = new System.Drawing.Size(90, 25);
            this.button_ok.TabIndex = 1;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Name = "button_ok";
            this.button_ok.Click += new System.EventHandler(this.Button_ok_Click);
            // 
            // timer_fermeture
            // 
            this.timer_fermeture.Interval = 300000;
            this.timer_fermeture.Tick += new System.EventHandler(this.Timer_fermeture_Tick);
            // 
            // Alert_Erreur_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 217);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.textBox_message);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Name = "Alert_Erreur_Form";
            this.Text = "Erreur lors de la sauvegarde";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBox_message;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.Timer timer_fermeture;
    }
}
