/*
 * Saves an object to an XML or a binary file and loads an object back from XML. Failures come back
 * as false or null instead of exceptions, with the exception that the binary writer passes on
 * errors other than SerializationException.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace sauv_bd
{
    public class XML_Utils
    {

        /// <summary>
        /// Creates or overwrites the file and returns false on any exception, including an
        /// XmlSerializer construction failure for a type that has no public parameterless
        /// constructor.
        /// </summary>
        public static bool SerializeObject<T>(T pData, string pNom_Fichier_XML)
        {

            bool isOK = false;

            StreamWriter stream = null;
            XmlSerializer xsObj = null;

            try
            {
                xsObj = new XmlSerializer(typeof(T));


                stream = new StreamWriter(pNom_Fichier_XML);

                xsObj.Serialize(stream, pData);

                // Close writes the buffered text to disk; the Dispose in the finally then has
                // nothing left to do.
                stream.Close();



                isOK = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }

                if (xsObj != null)
                {
                    xsObj = null;
                }
            }

            return isOK;
        }


        /// <summary>
        /// Creates or overwrites the file. Only SerializationException is caught, so I/O errors
        /// such as a missing folder or a locked file reach the caller.
        /// </summary>
        public static bool SerializeObject_BIN<T>(T pData, string pNom_Fichier_BIN)
        {

            bool isOK = false;

            BinaryFormatter formatter = null;
            FileStream fileStream = null;

            try
            {

                formatter = new BinaryFormatter();
                fileStream = new FileStream(pNom_Fichier_BIN, FileMode.Create, FileAccess.Write);

                // The object's type must be marked serializable; otherwise a
                // SerializationException makes the method return false.
                formatter.Serialize(fileStream, pData);


                isOK = true;
            }
            catch (SerializationException)
            {
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }

                if (formatter != null)
                {
                    formatter = null;
                }
            }

            return isOK;
        }
        /// <summary>
        /// Returns null for a missing file, malformed XML, or a root element of a different type.
        /// </summary>
        public static T DeserializeToObject<T>(string filePath) where T : class
        {
            try
            {

                if (!File.Exists(filePath))
                {
                    return null;
                }
                var deserializer = new XmlSerializer(typeof(T));
                using (var reader = new StreamReader(filePath))
                {
                    // The as cast gives null instead of throwing when the result is not a T.
                    var obj = deserializer.Deserialize(reader) as T;
                    reader.Close();
                    return obj;
                }
            }
            catch (Exception)
            {
                return null;
            }

        }
    }


}
