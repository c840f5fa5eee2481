/*
 * Shows a modal dialog that asks whether to install an update described by AutoUpdater.NET's
 * UpdateInfoEventArgs. Callers use the ShowDialog overload, which stores the event args, sets the
 * title and message, and shrinks the window so only the label and buttons show. The changelog
 * button toggles the height and fills the text box on expanding. The two buttons return OK or
 * Cancel through their DialogResult settings.
 */
using AutoUpdaterDotNET;
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace sauv_bd {
    public class Form_AutoUpdateQuestion : Form {
        private UpdateInfoEventArgs Args;
        /// <summary>
        /// True while the window is expanded to show the changelog text box.
        /// </summary>
        private Boolean affiche = false;

        public Form_AutoUpdateQuestion() {
            InitializeComponent();
        }

        public DialogResult ShowDialog(UpdateInfoEventArgs e, string titre, string message) {
            Args = e;
            this.Text = titre;
            label1.Text = message;
            // A mandatory update disables the later button, so that button cannot return Cancel.
            button_annuler.Enabled = !e.Mandatory.Value;
            // At 130 pixels the text box, which starts at y 90, is cut off.
            this.Height = 130;
            return ShowDialog();
        }

        private void button_changelog_Click(object sender, EventArgs e) {
            if (affiche == true) {
                affiche = false;
                this.Height = 130;
            } else {
                affiche = true;
                this.Height = 600;
                if (Args.ChangelogURL != null && Args.ChangelogURL != "") {
                    try {
                        using (WebClient webClient = new WebClient()) {
                            Cursor.Current = Cursors.WaitCursor;
                            // Saves into the current directory under the URL's last path segment,
                            // then reads that file back. This repeats on every expand.
                            webClient.DownloadFile(Args.ChangelogURL, Path.GetFileName(Args.ChangelogURL));
                            String[] lignes = File.ReadAllLines(Path.GetFileName(Args.ChangelogURL));
                            textBox_changelog.Clear();
                            foreach (String st in lignes) {
                                textBox_changelog.Text += st + Environment.NewLine;
                            }
                            Cursor.Current = Cursors.Default;
                        }
                    } catch (WebException) {
                        MessageBox.Show(@"Impossible de télécharger le fichier changelog !", @"Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        private System.ComponentModel.IContainer components;
        private Label label1;
        private Button button_annuler;
        private Button button_maj;
        private Button button_changelog;
        private TextBox textBox_changelog;

        private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.button_annuler = new System.Windows.Forms.Button();
            this.button_maj = new System.Windows.Forms.Button();
            this.button_changelog = new System.Windows.Forms.Button();
            this.textBox_changelog = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            // 
            // button_annuler
            // 
            this.button_annuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_annuler.Location = new System.Drawing.Point(398, 61);
            this.button_annuler.Name = "button_annuler";
            this.button_annuler.Size = new System.Drawing.Size(152, 23);
            this.button_annuler.TabIndex = 1;
            this.button_annuler.Text = "Mettre à jour plus tard";
            this.button_annuler.UseVisualStyleBackColor = true;
            // 
            // button_maj
            // 
            this.button_maj.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_maj.Location = new System.Drawing.Point(206, 61);
            this.button_maj.Name = "button_maj";
            this.button_maj.Size = new System.Drawing.Size(152, 23);
            this.button_maj.TabIndex = 2;
            this.button_maj.Text = "Mettre à jour maintenant";
            this.button_maj.UseVisualStyleBackColor = true;
            // 
            // button_changelog
            // 
            this.button_changelog.Location = new System.Drawing.Point(12, 61);
            this.button_changelog.Name = "button_changelog";
            this.button_changelog.Size = new System.Drawing.Size(152, 23);
            this.button_changelog.TabIndex = 3;
            this.button_changelog.Text = "Voir les nouveautés...";
            this.button_changelog.UseVisualStyleBackColor = true;
            this.button_changelog.Click += new System.EventHandler(this.button_changelog_Click);
            // 
            // textBox_changelog
            // 
            this.textBox_changelog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_changelog.Location = new System.Drawing.Point(12, 90);
            this.textBox_changelog.Multiline = true;
            this.textBox_changelog.Name = "textBox_changelog";
            this.textBox_changelog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox_changelog.Size = new System.Drawing.Size(539, 459);
            this.textBox_changelog.TabIndex = 4;
            // 
            // Form_AutoUpdateQuestion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(563, 561);
            this.Controls.Add(this.textBox_changelog);
            this.Controls.Add(this.button_changelog);
            this.Controls.Add(this.button_maj);
            this.Controls.Add(this.button_annuler);
            this.Controls.Add(this.label1);
            this.Name = "Form_AutoUpdateQuestion";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Nouvelle version";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
