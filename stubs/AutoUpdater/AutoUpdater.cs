// Replacement for the package Autoupdater.NET.Official (namespace AutoUpdaterDotNET), which NuGet
// does not serve here. Written from sauv_bd's calls only, not from the original's source; only the
// members that sauv_bd uses. Start downloads the update XML (<item><version/><url/><changelog/>
// <mandatory/></item>), compares its version with the installed one and raises CheckForUpdateEvent
// on the caller's thread; DownloadUpdate downloads the update into the temp folder and starts it.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public class Mandatory
    {
        public bool Value { get; set; }
    }

    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; set; }
        public string CurrentVersion { get; set; }
        public Version InstalledVersion { get; set; }
        public string ChangelogURL { get; set; }
        public string DownloadURL { get; set; }
        public Mandatory Mandatory { get; set; } = new Mandatory();
        public Exception Error { get; set; }
    }

    public static class AutoUpdater
    {
        public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        public static bool RunUpdateAsAdmin = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Start(string url)
        {
            Version installee = (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName().Version;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => e.Result = Verifier(url, installee);
            // With no handler attached, this stub shows nothing, whereas AutoUpdater.NET then
            // opens its own update dialog.
            worker.RunWorkerCompleted += (sender, e) => CheckForUpdateEvent?.Invoke((UpdateInfoEventArgs)e.Result);
            worker.RunWorkerAsync();
        }

        private static UpdateInfoEventArgs Verifier(string url, Version installee)
        {
            UpdateInfoEventArgs args = new UpdateInfoEventArgs { InstalledVersion = installee };
            try
            {
                using (WebClient client = new WebClient())
                {
                    XElement item = XDocument.Parse(client.DownloadString(url)).Root;
                    if (item.Name != "item")
                        item = item.Element("item");
                    args.CurrentVersion = item.Element("version").Value.Trim();
                    args.DownloadURL = new Uri(new Uri(url), item.Element("url").Value.Trim()).AbsoluteUri;
                    string changelog = item.Element("changelog")?.Value.Trim();
                    args.ChangelogURL = String.IsNullOrEmpty(changelog) ? null : new Uri(new Uri(url), changelog).AbsoluteUri;
                    args.Mandatory.Value = item.Element("mandatory")?.Value.Trim().ToLowerInvariant() == "true";
                    args.IsUpdateAvailable = new Version(args.CurrentVersion) > installee;
                }
            }
            catch (Exception ex)
            {
                args.Error = ex;
                args.IsUpdateAvailable = false;
            }
            return args;
        }

        /// <summary>
        /// Downloads with no progress window, unlike AutoUpdater.NET, which shows a download dialog
        /// before starting the installer.
        /// </summary>
        public static bool DownloadUpdate(UpdateInfoEventArgs args)
        {
            try
            {
                string fichier = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(args.DownloadURL).LocalPath));
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(args.DownloadURL, fichier);
                }
                ProcessStartInfo info = new ProcessStartInfo(fichier) { UseShellExecute = true };
                if (RunUpdateAsAdmin)
                    info.Verb = "runas";
                return Process.Start(info) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
