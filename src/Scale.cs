/*
 * Describes one device by name, IP address, numeric type and active flag, in a form that
 * XmlSerializer can read and write.
 */
using System;
using System.Xml.Serialization;

namespace DordeRen
{
    public class Scale
    {
        private string name;
        private string ip;
        private int type;
        private bool active;

        /// <summary>
        /// Fixes the element name as "Name" even if the property is renamed.
        /// </summary>
        [XmlElement("Name")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string IP
        {
            get { return this.ip; }
            set { this.ip = value; }
        }

        public int Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public bool Active
        {
            get { return this.active; }
            set { this.active = value; }
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to build an instance before it
        /// sets the properties.
        /// </summary>
        public Scale()
        { 
        }

        public Scale(string _Name, string _IP, int _Type, bool _Active)
        {
            this.Name = _Name;
            this.IP = _IP;
            this.Type = _Type;
            this.Active = _Active;
        }
    }
}
