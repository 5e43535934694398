using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace CyleVan
{
    public static class Extensions
    {
        /// <summary>
        /// The XmlSerializer counterpart of Utils.Xml.Deserialize: the object as XML text.
        /// </summary>
        public static string Serialize(this object o)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(o.GetType()).Serialize(writer, o);
                return writer.ToString();
            }
        }

        /// <summary>
        /// The key's value, else def.
        /// </summary>
        public static string Get(this Dictionary<string, string> dictionary, string key, string def)
        {
            return dictionary.TryGetValue(key, out var value) ? value : def;
        }
    }
}
