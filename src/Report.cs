/*
 * Describes one report row as public fields that XmlSerializer maps to child elements with
 * matching names; the class holds no logic, so values are read and written as stored.
 */
using System.Xml.Serialization;
using System.Xml;

namespace DordeRen
{
    public class Report
    {


        [XmlElement("CodeSort")]
        public string CodeSort;
        [XmlElement("Code")]
        public string Code;
        [XmlElement("GoodName")]
        public string GoodName;
        [XmlElement("GoodName2")]
        public string GoodName2;
        /// <summary>
        /// Read as a number, so element text that is not a valid double makes deserialization fail.
        /// </summary>
        [XmlElement("PriceOut2")]
        public double PriceOut2;
        
        /// <summary>
        /// These values stay as text, so flags and dates are never parsed or checked.
        /// </summary>
        [XmlElement("VATOut1")]
        public string VATOut1;
        [XmlElement("StatusColumn")]
        public string StatusColumn;
        [XmlElement("IsVeryUsed")]
        public string IsVeryUsed;
        [XmlElement("IsTotal")]
        public string IsTotal;
        [XmlElement("SellByDate")]
        public string SellByDate;
        [XmlElement("IsPiece")]
        public int IsPiece;
    }
}
