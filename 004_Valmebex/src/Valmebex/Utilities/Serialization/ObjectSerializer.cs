using System;
using System.IO;
using System.Xml.Serialization;

namespace Valmebex.Utilities.Serialization
{
    /// <summary>
    /// Used for serializing and deserializing objects
    /// </summary>
    public class ObjectSerializer
    {

        #region Serialization
        /// <summary>
        /// Serializes the given outputObject to the given filepath using the type given (use typeof() to avoid runtime exceptions)
        /// </summary>
        /// <param name="a_FilePath">the filepath to save to</param>
        /// <param name="outputObject">the object to serialize</param>
        /// <param name="type">the type of the object to serialize</param>
        public static void Serialize(string a_FilePath, object outputObject, Type type)
        {
            // The target folder is created first because FileStream cannot create missing
            // directories.
            CreateDirectory(Path.GetDirectoryName(a_FilePath));
            
            // FileMode.Create truncates an existing file, so a null object leaves an empty file.
            FileStream fileStream = new FileStream(a_FilePath, FileMode.Create);

            XmlSerializer dictionarySerializer = new XmlSerializer(type);
            if (outputObject != null)
            {
                dictionarySerializer.Serialize(fileStream, outputObject);
            }
            fileStream.Close();
        }

        private static void CreateDirectory(string a_Directory)
        {
            if (!Directory.Exists(a_Directory))
            {
                Directory.CreateDirectory(a_Directory);
            }
        }
        #endregion
        #region Deserialization

        /// <summary>
        /// Deserializes the given filePath into the object type given, or creates a new instance if the file does not exist
        /// </summary>
        /// <param name="filePath">The filepath to deserialize from</param>
        /// <param name="type">the type of object to deserialize from</param>
        /// <returns>the deserialized object</returns>
        public static object Deserialize(string filePath, Type type)
        {
            object deserializedObject;

            if (File.Exists(filePath))
            {
                FileStream fs = new FileStream(filePath, FileMode.Open);

                XmlSerializer dictionarySerializer = new XmlSerializer(type);
                // The stream is not closed if deserializing throws, which keeps the file open.
                deserializedObject = dictionarySerializer.Deserialize(fs);


                fs.Close();
            }
            else
            {
                // A missing file yields a fresh default instance, so the type needs a public
                // parameterless constructor.
                deserializedObject = Activator.CreateInstance(type);
            }
            return deserializedObject;
        }

        #endregion 


    }
}
