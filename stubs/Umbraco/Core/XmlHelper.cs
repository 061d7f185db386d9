// Stand-in for Umbraco 7's XmlHelper.
using System.Xml;

namespace Umbraco.Core
{
    public static class XmlHelper
    {
        public static XmlDocument OpenAsXmlDocument(string filePath)
        {
            var document = new XmlDocument { XmlResolver = null };
            document.Load(filePath);
            return document;
        }

        public static XmlAttribute AddAttribute(XmlDocument xd, string name, string value)
        {
            var attribute = xd.CreateAttribute(name);
            attribute.Value = value;
            return attribute;
        }
    }
}
