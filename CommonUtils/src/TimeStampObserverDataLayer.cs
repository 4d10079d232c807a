/*
 * Reads and writes string values keyed by element ID in an XML file, reloading it on each call and
 * ignoring all errors.
 */
using System.Windows.Forms;
using System.Xml;

namespace CommonUtils
{
    class TimeStampObserverDataLayer
    {
        /// <summary>
        /// Relative, so resolved against the current working directory.
        /// </summary>
        private static string file = "TimeStampObserver.xml";

        public static string GetStringValue(string key, string defaultValue)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(file);
                // Matches only attributes declared as ID type, such as in a DTD.
                XmlElement entry = document.GetElementById(key);
                if (entry == null)
                {
                    return defaultValue;
                }
                return entry.InnerText;
            }
            catch
            {
                return defaultValue;
            }
        }

        public static void SetStringValue(string key, string stringValue)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(file);
                XmlElement entry = document.GetElementById(key);
                // An unknown key throws here, so nothing is created or saved.
                entry.InnerText = stringValue;
                document.Save(file);
            }
            catch
            {
            }
        }
    }
}
