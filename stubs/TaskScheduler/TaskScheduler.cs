// Stand-in for the Windows Task Scheduler service and the TaskScheduler package
// (Microsoft.Win32.TaskScheduler) that wraps it, for builds other than Windows (Mono on Linux).
// It is not the real scheduler: it runs nothing. It only keeps what TaskSchedulerHelper registers,
// one XML file per task, in the folder named by the environment variable TACHES_PLANIFIEES,
// else "taches_planifiees" in the working folder. Only the members that sauv_bd uses are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskLogonType { None, Password, S4U, InteractiveToken, Group, ServiceAccount, InteractiveTokenOrPassword }
    public enum TaskRunLevel { LUA, Highest }
    public enum TaskInstancesPolicy { Parallel, Queue, IgnoreNew, StopExisting }

    public class TaskService : IDisposable
    {
        internal static string Dossier =>
            Environment.GetEnvironmentVariable("TACHES_PLANIFIEES") ?? Path.Combine(Environment.CurrentDirectory, "taches_planifiees");

        internal static string Fichier(string name) => Path.Combine(Dossier, name + ".xml");

        public TaskFolder RootFolder { get; } = new TaskFolder();

        public TaskDefinition NewTask() => new TaskDefinition();

        /// <summary>
        /// searchAllFolders is ignored here because every task is a file in one flat folder,
        /// whereas the real TaskService can also search subfolders.
        /// </summary>
        public Task FindTask(string name, bool searchAllFolders = true) => File.Exists(Fichier(name)) ? new Task(name) : null;

        public void Dispose() { }
    }

    public class Task
    {
        internal Task(string name) { Name = name; }
        public string Name { get; }
    }

    public class TaskFolder
    {
        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            if (File.Exists(TaskService.Fichier(name)))
                File.Delete(TaskService.Fichier(name));
            else if (exceptionOnNotExists)
                throw new FileNotFoundException("Task not found", name);
        }

        /// <summary>
        /// The path is used directly as the file name, whereas the real library reads it as a
        /// folder path followed by the task name. Registering a name again overwrites its file.
        /// </summary>
        public Task RegisterTaskDefinition(string path, TaskDefinition definition)
        {
            Directory.CreateDirectory(TaskService.Dossier);
            TaskSettings s = definition.Settings;
            new XElement("Task", new XAttribute("Name", path),
                new XElement("Description", definition.RegistrationInfo.Description),
                definition.Triggers.Select(t => new XElement("DailyTrigger",
                    new XAttribute("StartBoundary", t.StartBoundary.ToString("s")), new XAttribute("DaysInterval", t.DaysInterval))),
                definition.Actions.Select(a => new XElement("Exec",
                    new XAttribute("Path", a.Path), new XAttribute("Arguments", a.Arguments ?? ""), new XAttribute("WorkingDirectory", a.WorkingDirectory ?? ""))),
                new XElement("Principal", new XAttribute("UserId", definition.Principal.UserId ?? ""),
                    new XAttribute("LogonType", definition.Principal.LogonType), new XAttribute("RunLevel", definition.Principal.RunLevel)),
                new XElement("Settings",
                    new XAttribute("AllowDemandStart", s.AllowDemandStart), new XAttribute("StartWhenAvailable", s.StartWhenAvailable),
                    new XAttribute("DisallowStartIfOnBatteries", s.DisallowStartIfOnBatteries), new XAttribute("StopIfGoingOnBatteries", s.StopIfGoingOnBatteries),
                    new XAttribute("RunOnlyIfNetworkAvailable", s.RunOnlyIfNetworkAvailable), new XAttribute("ExecutionTimeLimit", s.ExecutionTimeLimit),
                    new XAttribute("AllowHardTerminate", s.AllowHardTerminate), new XAttribute("MultipleInstances", s.MultipleInstances)))
                .Save(TaskService.Fichier(path));
            return new Task(path);
        }
    }

    public class TaskDefinition
    {
        public RegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
        public List<DailyTrigger> Triggers { get; } = new List<DailyTrigger>();
        public List<ExecAction> Actions { get; } = new List<ExecAction>();
        public TaskPrincipal Principal { get; } = new TaskPrincipal();
        public TaskSettings Settings { get; } = new TaskSettings();
    }

    public class RegistrationInfo
    {
        public string Description { get; set; }
    }

    public class DailyTrigger
    {
        public DateTime StartBoundary { get; set; }
        public short DaysInterval { get; set; } = 1;
    }

    public class ExecAction
    {
        public ExecAction(string path, string arguments, string workingDirectory)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; }
        public string Arguments { get; }
        public string WorkingDirectory { get; }
    }

    public class TaskPrincipal
    {
        public string UserId { get; set; }
        public TaskLogonType LogonType { get; set; }
        public TaskRunLevel RunLevel { get; set; }
    }

    public class TaskSettings
    {
        public bool AllowDemandStart { get; set; }
        public bool StartWhenAvailable { get; set; }
        public bool DisallowStartIfOnBatteries { get; set; }
        public bool StopIfGoingOnBatteries { get; set; }
        public bool RunOnlyIfNetworkAvailable { get; set; }
        public TimeSpan ExecutionTimeLimit { get; set; }
        public bool AllowHardTerminate { get; set; }
        public TaskInstancesPolicy MultipleInstances { get; set; }
    }
}
