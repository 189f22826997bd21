using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Obnevio.Mobile.Core.Util
{
    public static class KeystoreUtil
    {
        static Dictionary<string, string> _keystoreCache = new Dictionary<string, string>();

        /// <summary>
        /// Retrieve the value from confidential key using the supplied key.
        /// Example: RetrieveValueFromKey("FabricKey") will return the Crashlytics key associated with FabricKey
        /// </summary>
        /// <param name="key">The key under value node which contains string value</param>
        /// <returns>String</returns>
        public static string RetrieveValueFromKey(string key)
        {
            // The resource is parsed only while the cache is empty, so a failed or empty load is
            // retried on the next call.
            if (_keystoreCache.Count == 0)
            { 
                try
                {
                    var xmlDocument = new XmlDocument();
                    // Turning off the resolver stops external entities or DTDs in the XML from
                    // being fetched.
                    xmlDocument.XmlResolver = null;

                    var assembly = Assembly.GetExecutingAssembly();
                    using (Stream stream = assembly.GetManifestResourceStream("Obnevio.Mobile.Core.Resources.Values.keystore.xml"))
                    {
                        xmlDocument.Load(stream);
                    }

                    // Each child element of the root keystore element becomes an entry, element
                    // name to inner text. Duplicate names throw.
                    _keystoreCache = xmlDocument["keystore"].Cast<XmlNode>().ToDictionary(n => n.Name, n => n.InnerText);
                }
                catch (FileNotFoundException)
                { }
            }
            // A missing key throws KeyNotFoundException.
            return _keystoreCache[key];
        }
    }
}
