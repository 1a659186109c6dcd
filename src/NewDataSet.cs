/*
 * Persists a Reports list as XML at the path held in application settings. Save writes this
 * instance's items to that path. The static Load reads the file back, optionally copies it
 * elsewhere, then deletes it, so each file is read only once.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

using DordeRen.Properties;

namespace DordeRen
{
    public class NewDataSet
    {
        public Reports items;

        public NewDataSet()
        {
            items = new Reports();
        }

        public void Save()
        {
            using (StreamWriter wr = new StreamWriter(Settings.Default.Path))
            {
                ((new XmlSerializer(items.GetType()))).Serialize(wr, items);
                wr.Flush();
            }
        }

        public static Reports Load(string copypath)
        {
            string path = Settings.Default.Path;
            Reports obj = new Reports();

            if (File.Exists(path))
            {
                XmlAttributes attrs = new XmlAttributes();

                // The root element name is read from the file itself, so a file whose root differs
                // from the NewDataSet root declared on Reports still deserializes.
                attrs.XmlRoot = new XmlRootAttribute() { ElementName = GetRootName(path) };

                XmlAttributeOverrides attrOverrides = new XmlAttributeOverrides();
                attrOverrides.Add(typeof(Reports), attrs);

                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    obj = new XmlSerializer(typeof(Reports), attrOverrides).Deserialize(fs) as Reports;
                    fs.Close();
                }
                if (!string.IsNullOrWhiteSpace(copypath))
                    File.Copy(path, copypath, true);
                // The file is deleted even when copypath is blank, and then no copy of the data
                // remains.
                File.Delete(path);
            }

            return obj;
        }

        /// <summary>
        /// Takes the root name from the second line, for example "&lt;NewDataSet xmlns=...&gt;":
        /// the space is at 11, so Substring(1, 10) gives "NewDataSet". For "&lt;NewDataSet&gt;"
        /// there is no space, so begin takes the index of "&gt;" and the result is the same.
        /// </summary>
        private static string GetRootName(string filename)
        {
            StreamReader sr = new StreamReader(filename);
            sr.ReadLine();
            string rootLine = sr.ReadLine();
            sr.Close();
            int begin = rootLine.IndexOf(" ");
            int end = rootLine.IndexOf(">");
            if ((begin > end) || (begin == -1))
                begin = end;
            return rootLine.Substring(1, begin-1);
        }
    }
}
