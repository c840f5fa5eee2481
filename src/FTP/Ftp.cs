/*
 * Wraps FtpWebRequest to list, create, delete, upload and download on one server with fixed
 * credentials. Each operation builds a fresh request through Requete, which normalises the path
 * and turns off keep-alive, so no call depends on an earlier one. Nothing is caught here:
 * GetResponse and the streams throw WebException to the caller, which reads the FTP status from
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace sauv_bd.FTP
{
    /// <summary>
    /// Opérations FTP (FtpWebRequest). Les WebException sont laissées à l'appelant, qui lit la FtpWebResponse.
    /// </summary>
    public class Ftp
    {
        private readonly string url;
        private readonly NetworkCredential credentials;

        public Ftp(string url, string login, string password)
        {
            // Removing trailing slashes lets Requete add exactly one '/' before the path.
            this.url = url.TrimEnd('/');
            credentials = new NetworkCredential(login, password);
        }

        private FtpWebRequest Requete(string chemin, string methode)
        {
            // Les chemins peuvent contenir des '\' : un seul '/' entre chaque partie
            string[] parties = chemin.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            FtpWebRequest requete = (FtpWebRequest)WebRequest.Create(url + "/" + string.Join("/", parties));
            requete.Method = methode;
            requete.Credentials = credentials;
            // With keep-alive off, each request opens and closes its own control connection.
            requete.KeepAlive = false;
            return requete;
        }

        public void CreateDirectory(string dossier)
        {
            // The response is disposed at once because only its arrival matters: a refused command
            // throws instead.
            using (Requete(dossier, WebRequestMethods.Ftp.MakeDirectory).GetResponse()) { }
        }

        public string[] DirectoryListSimple(string dossier)
        {
            using (WebResponse reponse = Requete(dossier, WebRequestMethods.Ftp.ListDirectory).GetResponse())
            using (StreamReader lecteur = new StreamReader(reponse.GetResponseStream()))
            {
                // The listing gives one name per line. Splitting on both CR and LF and dropping
                // empty entries handles either line ending and any trailing newline.
                return lecteur.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
            }
        }

        public void Delete(string fichier)
        {
            using (Requete(fichier, WebRequestMethods.Ftp.DeleteFile).GetResponse()) { }
        }

        /// <summary>
        /// Envoi de fichier_local vers files/fichier_distant ; "OK" quand le serveur confirme, sinon son message.
        /// </summary>
        public string Upload(string fichier_distant, string fichier_local, ProgressBar progressBar)
        {
            // Unlike the other methods, this one puts the remote name under files/ itself.
            FtpWebRequest requete = Requete("files/" + fichier_distant, WebRequestMethods.Ftp.UploadFile);
            using (FileStream source = File.OpenRead(fichier_local))
            {
                // The length is set before the request stream is opened so that FtpWebRequest
                // knows how many bytes will be sent.
                requete.ContentLength = source.Length;
                using (Stream flux = requete.GetRequestStream())
                {
                    byte[] tampon = new byte[65536];
                    long envoye = 0;
                    int lu;
                    while ((lu = source.Read(tampon, 0, tampon.Length)) > 0)
                    {
                        flux.Write(tampon, 0, lu);
                        envoye += lu;
                        if (progressBar != null)
                        {
                            // For example, after 65536 of 262144 bytes the bar shows 25. The
                            // product is computed in long, so large files do not overflow, and an
                            // empty file never enters the loop, so there is no division by zero.
                            // Invoke runs the assignment on the bar's UI thread and waits for it.
                            int pourcentage = (int)(envoye * 100 / source.Length);
                            progressBar.Invoke(new Action(() => progressBar.Value = pourcentage));
                        }
                    }
                }
            }
            // The final reply is read only after the request stream has been closed; 226
            // (ClosingData) means the transfer completed.
            using (FtpWebResponse reponse = (FtpWebResponse)requete.GetResponse())
            {
                return reponse.StatusCode == FtpStatusCode.ClosingData ? "OK" : reponse.StatusDescription;
            }
        }

        public void Download(string fichier_distant, string fichier_local)
        {
            using (WebResponse reponse = Requete(fichier_distant, WebRequestMethods.Ftp.DownloadFile).GetResponse())
            using (Stream flux = reponse.GetResponseStream())
            using (FileStream dest = File.Create(fichier_local))
            {
                // File.Create overwrites any existing local file of that name.
                flux.CopyTo(dest);
            }
        }
    }
}
