/*
 * Gzips one file with SharpZipLib and reports the outcome as a boolean; any exception, from
 * opening the source to writing the archive, is swallowed and gives false.
 */
using ICSharpCode.SharpZipLib.GZip;
using System;
using System.IO;

namespace sauv_bd
{
    public partial class Compression
    {
        /// <summary>
        /// Compression gzip de dossier_source + nom_fichier vers dossier_dest\nom_fichier.gz
        /// </summary>
        public static bool CompressFile(string dossier_source, string dossier_dest, string nom_fichier)
        {
            try
            {
                // dossier_source is joined to nom_fichier with no separator, so it must end with
                // one, while dossier_dest gets a backslash added. For example, "C:\a\" and "b.bak"
                // read "C:\a\b.bak".
                using (Stream source = File.OpenRead(dossier_source + nom_fichier))
                using (GZipOutputStream gzoStream = new GZipOutputStream(File.Create(dossier_dest + @"\" + nom_fichier + ".gz")))
                {
                    source.CopyTo(gzoStream);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
