/*
 * Registers a Windows scheduled task that starts the running executable daily at 8:00 as SYSTEM.
 * Any task with the same name is deleted, a fresh definition is built and registered, and any
 * failure goes to the error reporter instead of being thrown.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32.TaskScheduler;

namespace sauv_bd.Helpers
{
    public class TaskSchedulerHelper
    {
        public static void PlanifierTache()
        {
            try
            {
                string exePath = Application.ExecutablePath;
                string taskName = "SauvBD";

                using (TaskService ts = new TaskService())
                {
                    // Supprimer si la tâche existe déjà
                    if (ts.FindTask(taskName, true) != null)
                    {
                        // Deleting any earlier task first means each call starts from a fresh
                        // definition.
                        ts.RootFolder.DeleteTask(taskName, false);
                    }

                    // Définir la nouvelle tâche
                    var td = ts.NewTask();
                    td.RegistrationInfo.Description = "Lancer le programme tous les jours à 8h00 si ce n'est pas déjà lancé.";

                    // Déclencheur : tous les jours à 8h00
                    td.Triggers.Add(new DailyTrigger
                    {
                        StartBoundary = DateTime.Today.AddHours(8),
                        DaysInterval = 1
                    });

                    // Action : exécuter l'exe
                    td.Actions.Add(new ExecAction(exePath, null, null));

                    // Principal : utiliser le compte SYSTEM (nécessite admin pour déployer la tâche)
                    td.Principal.UserId = "NT AUTHORITY\\SYSTEM";
                    // A service-account logon lets SYSTEM run the task without a stored password,
                    // and Highest runs it elevated.
                    td.Principal.LogonType = TaskLogonType.ServiceAccount;
                    td.Principal.RunLevel = TaskRunLevel.Highest;

                    // Paramètres
                    td.Settings.AllowDemandStart = true;
                    // If the machine was off at 8:00, the missed run starts as soon as possible.
                    td.Settings.StartWhenAvailable = true;
                    td.Settings.DisallowStartIfOnBatteries = false;
                    td.Settings.StopIfGoingOnBatteries = false;
                    td.Settings.RunOnlyIfNetworkAvailable = false;
                    td.Settings.ExecutionTimeLimit = TimeSpan.Zero; // pas de limite
                    td.Settings.AllowHardTerminate = false;
                    // IgnoreNew drops a new start while an instance is still running, which
                    // enforces the description's "not already launched" rule.
                    td.Settings.MultipleInstances = TaskInstancesPolicy.IgnoreNew;

                    // Enregistrer la tâche
                    ts.RootFolder.RegisterTaskDefinition(taskName, td);
                }
            }
            catch (Exception erreur)
            {
                // Errors such as missing admin rights are reported with the app version but not
                // rethrown, so the caller can't tell that registration failed.
                BraleZo.RecupErreur.ClassErreur.Erreur("Erreur lors de la création de la tâche : " + erreur.Message, "sauvegarde v." + Application.ProductVersion.ToString());
            }
        }
    }
}
