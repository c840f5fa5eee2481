/*
 * Encrypts or decrypts a whole file with AES in CBC mode, the key and IV both drawn from one
 * PBKDF2 derivation of the configured password. The two public methods only pick the direction for
 * Transformer, which returns false instead of throwing. Encrypted files start with a clear header,
 * and decryption rejects a source without it before touching the destination.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BraleZo.Outils
{
    /// <summary>
    /// Cryptage / décryptage AES (CBC) des fichiers de sauvegarde, clé et vecteur dérivés d'un mot de passe.
    /// </summary>
    public static class Securite
    {
        // Réglage mdp_cryptage de sauv_bd.exe.config : le même pour crypter et décrypter
        private static string mot_de_passe => ConfigurationManager.AppSettings["mdp_cryptage"];
        private const string sel = "BraleZo.Sauvegarde";
        private const int iterations = 10000;
        // En-tête des fichiers cryptés : un fichier qui ne l'a pas n'est pas des nôtres
        private static readonly byte[] entete = Encoding.ASCII.GetBytes("BZCR1");

        public static bool F_EncryptFile(string fichier_source, string fichier_dest)
        {
            return Transformer(fichier_source, fichier_dest, true);
        }

        public static bool F_DecryptFile(string fichier_source, string fichier_dest)
        {
            return Transformer(fichier_source, fichier_dest, false);
        }

        private static bool Transformer(string fichier_source, string fichier_dest, bool crypter)
        {
            bool dest_cree = false;
            try
            {
                using (FileStream source = new FileStream(fichier_source, FileMode.Open, FileAccess.Read))
                using (AesManaged aes = new AesManaged { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
                using (Rfc2898DeriveBytes derivation = new Rfc2898DeriveBytes(mot_de_passe, Encoding.UTF8.GetBytes(sel), iterations))
                {
                    // Key and IV come in turn from the same derivation, so swapping these two
                    // calls would change both and make earlier files undecryptable.
                    aes.Key = derivation.GetBytes(32);
                    aes.IV = derivation.GetBytes(16);

                    if (!crypter)
                    {
                        byte[] lu = new byte[entete.Length];
                        // A short read or a wrong header returns false before the destination is
                        // opened, so an existing file there stays untouched.
                        if (source.Read(lu, 0, lu.Length) != lu.Length || !lu.SequenceEqual(entete))
                        {
                            return false;
                        }
                    }

                    using (FileStream dest = new FileStream(fichier_dest, FileMode.Create, FileAccess.Write))
                    {
                        // Set once FileMode.Create has created or truncated the destination, so
                        // the catch deletes only a file this call wrote.
                        dest_cree = true;
                        if (crypter)
                        {
                            // The header is written raw before the CryptoStream wraps dest,
                            // matching the raw read done before decrypting.
                            dest.Write(entete, 0, entete.Length);
                            using (CryptoStream cs = new CryptoStream(dest, aes.CreateEncryptor(), CryptoStreamMode.Write))
                            {
                                source.CopyTo(cs);
                            }
                        }
                        else
                        {
                            using (CryptoStream cs = new CryptoStream(source, aes.CreateDecryptor(), CryptoStreamMode.Read))
                            {
                                // With a wrong password, PKCS7 unpadding of the last block
                                // typically throws, which lands in the catch and removes the
                                // output.
                                cs.CopyTo(dest);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Pas de fichier à moitié écrit
                if (dest_cree)
                {
                    // A failed delete is ignored so the method still reports false.
                    try { File.Delete(fichier_dest); } catch (Exception) { }
                }
                return false;
            }
        }
    }
}
