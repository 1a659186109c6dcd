/*
 * Keeps a list of Scale entries stored as XML in a file named "scales", resolved against the
 * current working directory. Add, Edit and Delete each change the list and then rewrite the whole
 * file through Save. Load reads that file back, or returns an empty list when the file does not
 * exist.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace DordeRen
{
    public class Scales
    {
        static string filename = "scales";
        List<Scale> _items;
        [XmlArrayItem("items")]
        public List<Scale> items
        {
            get { return _items; }
            set { _items = value; }
        }

        public Scales()
        {
            items = new List<Scale>();
        }

        public void Add(Scale item)
        {
            items.Add(item);
            Save();
        }

        public void Edit(Int32 index, Scale item)
        {
            // An index outside the list throws before Insert runs, so the list and the file stay
            // unchanged.
            items.RemoveAt(index);
            items.Insert(index, item);
            Save();
        }

        public void Delete(Int32 index)
        {
            items.RemoveAt(index);
            Save();
        }

        public void Save()
        {
            // The StreamWriter overwrites any existing file instead of appending to it.
            using (StreamWriter writer = new StreamWriter(filename))
            {
                XmlSerializer xsl = new XmlSerializer(GetType());
                xsl.Serialize(writer, this);
                writer.Flush();
            }
        }

        public static Scales Load()
        {
            Scales s = new Scales();
            if (System.IO.File.Exists(filename))
            {
                using (Stream stream = System.IO.File.OpenRead(filename))
                {
                    s = new XmlSerializer(typeof(Scales)).Deserialize(stream) as Scales;                
                }
            }
            return s;            
        }
    }
}
