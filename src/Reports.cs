/*
 * A list of Report items whose XML root defaults to NewDataSet.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

using DordeRen.Properties;

namespace DordeRen
{
    [XmlRoot("NewDataSet")]
    public class Reports : List<Report>
    {
        public Reports()
        {

        }
    }
}
