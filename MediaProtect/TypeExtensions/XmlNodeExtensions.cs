using System.Xml;

namespace MediaProtect.TypeExtensions
{
    /// <summary>
    /// Extension methods for reading attributes of xml nodes
    /// </summary>
    public static class XmlNodeExtensions
    {
        /// <summary>
        /// Gets the value of an attribute, or null when the node has no such attribute
        /// </summary>
        public static string GetAttributeValue(this XmlNode node, string name)
        {
            return node.Attributes?[name]?.Value;
        }

        /// <summary>
        /// Gets the value of an attribute as a number, or 0
        /// </summary>
        public static int GetAttributeValueAsInt(this XmlNode node, string name)
        {
            return node.GetAttributeValue(name).AsInt();
        }

        /// <summary>
        /// Gets the value of an attribute as a boolean; false unless it is "true" in any case
        /// </summary>
        public static bool GetAttributeValueAsBool(this XmlNode node, string name)
        {
            bool result;
            bool.TryParse(node.GetAttributeValue(name), out result);
            return result;
        }
    }
}
