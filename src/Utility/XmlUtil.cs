/*
 * Turns an XML node's attributes or child elements into name-to-text dictionaries, and reads
 * values from such a dictionary with a fallback default. A null node gives an empty dictionary.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace Minoza.SOLLATRA.PatchInstaller.Utility
{
    static class XmlUtil
    {
        internal static Dictionary<string, string> GetAttributeDictionary(XmlNode node)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            if (node != null)
            {
                XmlAttributeCollection nd = node.Attributes;
                foreach (XmlAttribute n in nd)
                {
                    ret.Add(n.Name, n.Value);
                }
            }
            return ret;
        }

        internal static Dictionary<string, string> GetChildNodesDictionary(XmlNode node)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            if (node != null)
            {
                XmlNodeList lst = node.ChildNodes;
                foreach (XmlNode n in lst)
                {
                    // Dictionary.Add throws ArgumentException when two children share a name, e.g.
                    // two Item elements; text and comment children enter under names such as
                    // #text.
                    ret.Add(n.Name, n.InnerText);
                }
            }
            return ret;
        }

        internal static string GetParsedValue(Dictionary<string, string> dict, string key, string def)
        {
            if (dict != null && !String.IsNullOrEmpty(key))
            {
                string val = null;
                if (dict.TryGetValue(key, out val))
                {
                    return val;
                }
            }
            // Returned for a null dictionary, a null or empty key, or a missing key; a present key
            // with an empty value returns that empty value.
            return def;
        }
    }
}
