using BraleZo.Outils;
using sauv_bd.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace sauv_bd.Tests
{
    /// <summary>Un test par tâche de ../shared/JOBS.md, par FormAcceuil comme Program.Main l'assemble.</summary>
    public class TestsTaches
    {
        [Fact]
        public void T01_Demarrage()
        {
            using (var banc = new Banc())
            {
                banc.Parametrer(p => p.sousrep = "lu_au_demarrage");
                TaskSchedulerHelper.PlanifierTache();
                var form = banc.Demarrer();

                Assert.Equal("SAUVEGARDE AUTO V.1.0.0.0", form.Text);
                Assert.StartsWith("Prochaine sauvegarde le: " + DateTime.Now.ToString("dd/MM/yyyy"), Banc.Prive<Label>(form, "label_info_prochaine_sauvegarde").Text);
                Assert.Equal("lu_au_demarrage", Form_param.sousrep);
                Assert.True(Directory.Exists(Banc.Temp));
                Assert.Contains("08:00:00", File.ReadAllText(Path.Combine("taches_planifiees", "SauvBD.xml")));
                Log_BraleZo.Instance.Dispose();
                Assert.Contains("*****************START**********************", File.ReadAllText(Log_BraleZo.logFilePath));

                Assert.True(Banc.Prive<NotifyIcon>(form, "notifyIcon1").Visible);
                Banc.Prive<NotifyIcon>(form, "notifyIcon1").Visible = false;
                Banc.Appeler(form, "NotifyIcon1_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Banc.Pomper(() => form.WindowState == FormWindowState.Normal);
                form.WindowState = FormWindowState.Minimized;
                Banc.Pomper(() => Banc.Prive<NotifyIcon>(form, "notifyIcon1").Visible);
            }
        }
    }
}
