using System;
using System.IO;
using System.Xml.Serialization;

namespace Yaulw.Xml
{
    /// <summary>
    /// Reads and writes an object as an XML file through XmlSerializer.
    /// </summary>
    public class XSerializer
    {
        /// <summary>
        /// Gives default(T) when the file is missing or can't be read as a T.
        /// </summary>
        public T ReadFromFile<T>(string FileNameNPath)
        {
            try
            {
                if (System.IO.File.Exists(FileNameNPath))
                {
                    using (StreamReader reader = new StreamReader(FileNameNPath))
                        return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception)
            {
                // unreadable file
            }
            return default(T);
        }

        /// <summary>
        /// Overwrites the file; a null object writes an empty root element of type T. Throws on
        /// failure.
        /// </summary>
        public void WriteToFile<T>(T obj, string FileNameNPath)
        {
            using (StreamWriter writer = new StreamWriter(FileNameNPath, false))
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
        }
    }
}
