using System;
using System.Windows.Forms;

namespace sauv_bd
{
    /// <summary>
    /// Message d'erreur de la sauvegarde, fermé par OK ou au bout de 5 minutes.
    /// </summary>
    public partial class Alert_Erreur_Form : Form
    {
        public Alert_Erreur_Form(string msg_erreur)
        {
            InitializeComponent();
            textBox_message.Text = msg_erreur.Replace("\n", Environment.NewLine);
            timer_fermeture.Start();
        }

        private void Button_ok_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Timer_fermeture_Tick(object sender, EventArgs e)
        {
            timer_fermeture.Stop();
            Close();
        }
    }
}
