/*
 * XML model of a plugin manifest with root element Manifest. FileName, TypeName, ApiVersion and
 * LicenseModuleId are each read from a child element of the same name.
 */
using System.Xml.Serialization;

namespace App.Models
{
    [XmlRoot("Manifest")]
    public class PluginManifest
    {
        [XmlElement]
        public string FileName { get; set; }
        [XmlElement]
        public string TypeName { get; set; }
        [XmlElement]
        public string ApiVersion { get; set; }
        [XmlElement]
        public string LicenseModuleId { get; set; }

    }
}
