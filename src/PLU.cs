/*
 * Holds product records and stores the whole list as XML in a file named "plus". PLU is one record
 * and PLUs wraps the list. Save and Load pass the list through XmlSerializer, and Load yields an
 * empty list when no file exists yet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

using DordeRen.Properties;

namespace DordeRen
{
    public class PLU
    {
        private string plu;
        private string code;
        private string name;
        private double price;
        private int type;

        public string Plu
        {
            get { return this.plu; }
            set { this.plu = value; }
        }

        public string Code
        {
            get { return this.code; }
            set { this.code = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public double Price
        {
            get { return this.price; }
            set { this.price = value; }
        }

        public int Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// XmlSerializer uses this parameterless constructor to create records while reading.
        /// </summary>
        public PLU()
        { 
        }

        public PLU(string _Plu, string _Code, string _Name, double _Price, int _Type)
        {
            this.Plu = _Plu;
            this.Code = _Code;
            this.Name = _Name;
            this.Price = _Price;
            this.Type = _Type;
        }
    }

    public class PLUs
    {
        private List<PLU> _items;

        /// <summary>
        /// Each list element is written as an element named "items" rather than "PLU".
        /// </summary>
        [XmlArrayItem("items")]
        public List<PLU> items
        {
            get { return this._items; }
            set { this._items = value; }
        }

        /// <summary>
        /// The name is relative, so the file's location follows the process's current working
        /// directory.
        /// </summary>
        private static string filename = "plus";

        public PLUs()
        {
            items = new List<PLU>();
        }

        public void Save()
        {
            using (StreamWriter wr = new StreamWriter(filename))
            {
                ((new XmlSerializer(this.GetType()))).Serialize(wr, this);
                wr.Flush();
            }
        }

        public static PLUs Load()
        {
            PLUs plus = new PLUs();
            if (File.Exists(filename))
            {
                using (FileStream fs = File.OpenRead(filename))
                {
                    // The empty default is replaced only when the file exists. Malformed XML makes
                    // Deserialize throw rather than return an empty list.
                    plus = new XmlSerializer(typeof(PLUs)).Deserialize(fs) as PLUs;
                }
            }
            return plus;
        }
    }
}
