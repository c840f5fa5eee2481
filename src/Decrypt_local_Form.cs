/*
 * Lets the user pick a .cr file, decrypts it next to the original and reports the outcome in a
 * message box. Decrypter is static so that Decrypt_ftp_Form can reuse it on a downloaded file.
 */
using BraleZo.Outils;
using System;
using System.IO;
using System.Windows.Forms;

namespace sauv_bd
{
    /// <summary>
    /// Décryptage d'un fichier de sauvegarde (.cr) présent sur le disque.
    /// </summary>
    public partial class Decrypt_local_Form : Form
    {
        public Decrypt_local_Form()
        {
            InitializeComponent();
        }

        private void Button_parcourir_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialogue = new OpenFileDialog { Filter = "Fichiers cryptés (*.cr)|*.cr" })
            {
                if (dialogue.ShowDialog() == DialogResult.OK)
                {
                    textBox_fichier.Text = dialogue.FileName;
                }
            }
        }

        private void Button_decrypter_Click(object sender, EventArgs e)
        {
            Decrypter(textBox_fichier.Text);
        }

        /// <summary>
        /// Décrypte fichier vers le même nom sans ".cr" et affiche le résultat.
        /// </summary>
        internal static void Decrypter(string fichier)
        {
            // An empty path, or one that does not exist, stops here before any output name is
            // built.
            if (String.IsNullOrEmpty(fichier) || !File.Exists(fichier))
            {
                MessageBox.Show("Veuillez choisir un fichier");
                return;
            }

            // For example, "D:\sauv\base.bak.cr" gives "D:\sauv\base.bak". The test is
            // case-sensitive, so "base.CR" gives "base.CR.decrypte".
            string fichier_decrypte = fichier.EndsWith(".cr") ? fichier.Substring(0, fichier.Length - 3) : fichier + ".decrypte";
            // Only the boolean returned by Securite.F_DecryptFile decides which message is shown.
            if (Securite.F_DecryptFile(fichier, fichier_decrypte))
            {
                MessageBox.Show("Fichier décrypté : " + fichier_decrypte);
            }
            else
            {
                MessageBox.Show("Echec du décryptage");
            }
        }
    }
}
