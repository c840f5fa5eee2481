using sauv_bd.Helpers;
using System;
using System.Windows.Forms;

namespace sauv_bd
{
    static class Program
    {
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Tâche planifiée : lancement quotidien à 8h00
            TaskSchedulerHelper.PlanifierTache();

            Application.Run(new FormAcceuil());
        }
    }
}
