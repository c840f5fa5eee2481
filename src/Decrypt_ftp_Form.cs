/*
 * Lists the files in files/<sousrep> on the configured FTP server when the form loads. The
 * selected file is downloaded into the folder shown in the text box and then handed to
 * Decrypt_local_Form.Decrypter. An FTP failure is shown in a message box and stops the operation.
 */
using sauv_bd.FTP;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace sauv_bd
{
    /// <summary>
    /// Téléchargement depuis files/&lt;sousrep&gt;/ du serveur FTP et décryptage d'une sauvegarde.
    /// </summary>
    public partial class Decrypt_ftp_Form : Form
    {
        /// <summary>
        /// Built from Form_param's static values when the form is created, so settings changed
        /// afterwards only apply to a new form.
        /// </summary>
        private readonly Ftp ftp = new Ftp("ftp://" + Form_param.serveurFTP, Form_param.login, Form_param.password);

        public Decrypt_ftp_Form()
        {
            InitializeComponent();
            textBox_dossier.Text = Form_param.path;
            Load += Decrypt_ftp_Form_Load;
        }

        private void Decrypt_ftp_Form_Load(object sender, EventArgs e)
        {
            try
            {
                // GetFileName strips any directory part the server puts before the names, so the
                // list holds bare names that are later appended to the same remote folder.
                listBox_fichiers.Items.AddRange(ftp.DirectoryListSimple("files/" + Form_param.sousrep).Select(f => (object)Path.GetFileName(f)).ToArray());
            }
            catch (WebException ex)
            {
                Message_ftp(ex);
            }
        }

        private void Button_telecharger_Click(object sender, EventArgs e)
        {
            if (listBox_fichiers.SelectedItem == null)
            {
                MessageBox.Show("Veuillez choisir un fichier");
                return;
            }

            string nom = listBox_fichiers.SelectedItem.ToString();
            string fichier_local = Path.Combine(textBox_dossier.Text, nom);
            try
            {
                ftp.Download("files/" + Form_param.sousrep + "/" + nom, fichier_local);
            }
            catch (WebException ex)
            {
                Message_ftp(ex);
                return;
            }
            // Reached only after a successful download; Decrypter still checks that the local file
            // exists.
            Decrypt_local_Form.Decrypter(fichier_local);
        }

        private static void Message_ftp(WebException ex)
        {
            // Shows the server's status text when the error carries an FTP response, and the
            // exception's own message otherwise.
            MessageBox.Show((ex.Response as FtpWebResponse)?.StatusDescription ?? ex.Message, "Erreur FTP");
        }
    }
}
