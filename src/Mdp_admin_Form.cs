/*
 * Asks for the administrator password and closes with OK only when the entry matches the mdp_admin
 * appSetting; a wrong entry shows a message and clears the box.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace sauv_bd
{
    /// <summary>
    /// Demande du mot de passe administrateur (appSettings mdp_admin).
    /// </summary>
    public partial class Mdp_admin_Form : Form
    {
        public Mdp_admin_Form()
        {
            InitializeComponent();
        }

        private void Button_ok_Click(object sender, EventArgs e)
        {
            // Exact, case-sensitive comparison. If mdp_admin is absent, AppSettings gives null,
            // which the Text property, never null, cannot equal, so every entry is refused.
            if (textBox_mdp.Text == ConfigurationManager.AppSettings["mdp_admin"])
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("Mot de passe incorrect");
                textBox_mdp.Clear();
            }
        }
    }
}
