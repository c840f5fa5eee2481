/*
 * Packs and unpacks backup archives with SharpZipLib. It can extract a .tar.gz, write a folder as
 * a gzip-compressed tar, write a folder as a zip, and extract a zip. The two tar writers follow
 * the same steps: set the archive's RootPath to the source folder with forward slashes and no
 * trailing slash, then call AddDirectoryFilesToTar. That method writes a header for each
 * directory, then its files, then recurses into subfolders. The methods that return bool catch
 * exceptions raised while archiving and report them as false instead of throwing.
 */
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Windows.Forms;

namespace sauv_bd
{
    public partial class Compression
    {
        /// <summary>
        /// Reads the archive through a gzip decoder and gives the decompressed stream to
        /// TarArchive, which recreates every entry under destFolder. The finally closes the gzip
        /// stream and then the raw file stream, so the file handle is released when extraction
        /// throws. The exception still reaches the caller, because nothing here catches it.
        /// </summary>
        public static void ExtractTGZ(String gzArchiveName, String destFolder)
        {
            Stream inStream = File.OpenRead(gzArchiveName);
            Stream gzipStream = new GZipInputStream(inStream);
            try
            {
                TarArchive tarArchive = TarArchive.CreateInputTarArchive(gzipStream);
                tarArchive.ExtractContents(destFolder);
                tarArchive.Close();
            }
            finally
            {
                gzipStream.Close();
                inStream.Close();
            }
        }

        /// <summary>
        /// Writes sourceDirectory as a gzip-compressed tar named
        /// destinationDirectory\new_file_name.gz, with no .tar in the name, and returns true when
        /// every entry was written. The backup run depends on this exact name, since it encrypts
        /// &lt;name&gt;.gz right afterwards. Example: ("d:\data", "C:\gc\Temp\", "sauv_x") creates
        /// C:\gc\Temp\\sauv_x.gz, with a doubled separator because the folder already ends in a
        /// backslash.
        /// </summary>
        public static bool CreateSample(string sourceDirectory, string destinationDirectory, string new_file_name)
        {
            TarArchive tarArchive = null;
            Stream outStream = null;
            outStream = File.Create(destinationDirectory + @"\" + new_file_name + ".gz");
            Stream gzoStream = new GZipOutputStream(outStream);
            tarArchive = TarArchive.CreateOutputTarArchive(gzoStream);
            try
            {
                // TarArchive removes RootPath from the front of each entry name, so entries are
                // stored relative to the source folder. Backslashes become slashes and a final
                // slash is dropped so that the prefix matches the form of the entry names.
                // Example: "d:\data\" becomes "d:/data", and the entry for d:\data\a.txt is stored
                // as a.txt.
                tarArchive.RootPath = sourceDirectory.Replace('\\', '/');
                if (tarArchive.RootPath.EndsWith("/"))
                    tarArchive.RootPath = tarArchive.RootPath.Remove(tarArchive.RootPath.Length - 1);

                // recurse is true, so every subfolder below the root goes into the archive.
                AddDirectoryFilesToTar(tarArchive, sourceDirectory, true);
            }
            catch (Exception)
            {
                // A failure while entries are being written is reported only as false. The finally
                // still closes the archive so the partial output is not left open.
                return false;
            }
            finally
            {
                // Closing the tar archive also finishes the tar output written through the gzip
                // stream beneath it.
                tarArchive.Close();
            }

            return true;
        }

        /// <summary>
        /// Shared.Compression.Zipper
        /// </summary>
        public static bool Zip(string targetDirectory, string outputDirectory, String zipFileName)
        {
            // Builds the zip in the executable's folder first and moves it to outputDirectory only
            // at the end, replacing any file of the same name there. isOK becomes true only after
            // that move succeeds, so a false result can leave a partial zip beside the executable.
            ZipOutputStream zipStream = null;
            ZipEntry zipEntry = null;
            FileStream sourceStream = null;
            bool isOK = false;

            String mCurrentDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            String currentDirectory = mCurrentDirectory;

            // Makes sure the folder ends in a backslash before the file name is appended. Example:
            // C:\app becomes C:\app\, so the zip is created at C:\app\name.zip and not at
            // C:\appname.zip.
            var lastChar = currentDirectory.Substring(currentDirectory.Length - 1, 1);
            if (!lastChar.Equals(@"\"))
            {
                currentDirectory += @"\";
            }

            try
            {
                // Create our ZipOutputStream         
                zipStream = new ZipOutputStream(File.Create(currentDirectory + zipFileName));

                // Add our files into the Zip stream
                string[] filenames = Directory.GetFileSystemEntries(targetDirectory, "*", SearchOption.AllDirectories);
                // modif 17/05/16 System.IO.Directory.GetFiles 
                // permet de lister les fichiers et repertoires 
                // enrgt modif ok permet de prendre en compte les répertoires

                foreach (string filename in filenames)
                {
                    // Chemin relatif au dossier zippé : les sous-dossiers gardent leur contenu
                    string relativeName = ZipEntry.CleanName(filename.Substring(targetDirectory.TrimEnd('\\', '/').Length + 1));

                    // First add my directories to the zip
                    if (System.IO.Directory.Exists(filename))
                    {
                        // Le '/' final fait de l'entrée un dossier, et non un fichier vide
                        zipStream.PutNextEntry(new ZipEntry(relativeName + "/"));
                        // A directory entry carries no data, so nothing is written between it and
                        // the next PutNextEntry.
                        zipStream.Flush();
                    }
                    else
                    {
                        // A relative name makes the result compatible with XP
                        // as the resulting path is not absolute.
                        zipEntry = new ZipEntry(relativeName);

                        // PutNextEntry closes the previous entry before it opens this one, so the
                        // entries follow the order of GetFileSystemEntries.
                        zipStream.PutNextEntry(zipEntry);

                        // Read the file and stream it into the zip file
                        sourceStream = new FileStream(filename, FileMode.Open, FileAccess.Read);

                        // Copies in 4096-byte blocks until Read returns 0. The last pass writes
                        // zero bytes, which adds nothing to the entry. Example: a 10000-byte file
                        // is written as 4096, 4096, 1808 and then 0 bytes.
                        int length;
                        do
                        {
                            byte[] buffer = new byte[4096];
                            length = sourceStream.Read(buffer, 0, buffer.Length);
                            zipStream.Write(buffer, 0, length);
                        } while (length > 0);

                        // Each source file is closed before the next one is opened. The finally
                        // also closes the last stream opened if the copy throws partway through.
                        sourceStream.Close();
                    }
                }

                // Finish writes the zip central directory that lists every entry. It runs before
                // Close and before the file is moved, so the archive is complete when it reaches
                // outputDirectory.
                zipStream.Finish();
                zipStream.Close();

                // File.Move will not overwrite an existing file, so an earlier archive of the same
                // name is deleted first.
                if (File.Exists(outputDirectory + @"\" + zipFileName))
                {
                    File.Delete(outputDirectory + @"\" + zipFileName);
                }
                File.Move(currentDirectory + zipFileName, outputDirectory + @"\" + zipFileName);


                isOK = true;
            }
            catch (Exception e)
            {
                // Errors are only printed to the console; the caller sees false.
                Console.WriteLine(e.ToString());
            }
            finally
            {
                // These closes cover an exception thrown partway through. Calling Close again on a
                // stream that is already closed has no further effect.
                sourceStream?.Close();
                zipStream?.Close();
            }

            return isOK;
        }

        /// <summary>
        /// Writes targetDirectory as a gzip-compressed tar straight to the path in tarFile.
        /// RootPath is handled the same way as in CreateSample. On failure the exception text
        /// appears in a message box and false is returned.
        /// </summary>
        public static bool Zip_1(string targetDirectory, string outputDirectory, String tarFile)
        {
            bool isOK = false;

            try
            {
                // The using blocks dispose the gzip and file streams even when writing the tar
                // throws.
                using (Stream outStream = File.Create(tarFile))
                {
                    using (Stream gzoStream = new GZipOutputStream(outStream))
                    {
                        TarArchive tarArchive = TarArchive.CreateOutputTarArchive(gzoStream);

                        tarArchive.RootPath = targetDirectory.Replace('\\', '/');
                        if (tarArchive.RootPath.EndsWith("/"))
                            tarArchive.RootPath = tarArchive.RootPath.Remove(tarArchive.RootPath.Length - 1);

                        AddDirectoryFilesToTar(tarArchive, targetDirectory, true);

                        // The tar archive is closed inside the using blocks, so its last blocks
                        // are written before the gzip stream is disposed.
                        tarArchive.Close();
                    }
                }

                // Reached only when the archive was written and closed without an exception.
                isOK = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            return isOK;
        }

        /// <summary>
        /// Extracts into the folder that holds the zip itself, and returns false on any exception
        /// instead of throwing.
        /// </summary>
        public static bool UnZip(string zipPathandName)
        {
            try
            {
                // Unzip in the same directory that the zip file is in
                string decom_path = Path.GetDirectoryName(zipPathandName);

                // Unzip
                FastZip fastZip = new FastZip();

                // The third argument is FastZip's file-name filter.
                fastZip.ExtractZip(zipPathandName, decom_path, "");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// To call method CreateSample(@"d:\testsauve", @"d:\", "dasd");
        /// </summary>
        private static void AddDirectoryFilesToTar(TarArchive tarArchive, string sourceDirectory, bool recurse)
        {
            // Optionally, write an entry for the directory itself.
            // Specify false for recursion here if we will add the directory's files individually.
            TarEntry tarEntry = TarEntry.CreateEntryFromFile(sourceDirectory);
            // recurse false writes only this directory's own header. Its files and subfolders are
            // added by the loops below, so nothing is written twice.
            tarArchive.WriteEntry(tarEntry, false);

            // Write each file to the tar.
            string[] filenames = Directory.GetFiles(sourceDirectory);
            // Only the files directly inside this folder are listed here; deeper files come
            // through the recursive calls.
            foreach (string filename in filenames)
            {
                tarEntry = TarEntry.CreateEntryFromFile(filename);
                // A file entry has no children, so the recurse flag adds nothing beyond the file
                // itself.
                tarArchive.WriteEntry(tarEntry, true);
            }

            // With recurse true the whole tree is walked depth first, and each subfolder's header
            // comes before its files.
            if (recurse)
            {
                string[] directories = Directory.GetDirectories(sourceDirectory);
                foreach (string directory in directories)
                    AddDirectoryFilesToTar(tarArchive, directory, recurse);
            }
        }
    }
}
