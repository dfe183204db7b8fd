using System;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using System.Configuration;
namespace WebService.Utils
{
    /// <summary>
    /// Class for multi lingual text
    /// </summary>
    public class MultiLingualResource
    {
        #region -- Public Methods --
        /// <summary>
        /// To fetch language text based on language
        /// </summary>
        /// <param name="keyName">Value of the key to be taken from XML file </param>
        /// <param name="languageCode"> value of language </param>
        /// <returns>the required text value based on the key</returns>
        public static string GetText(string keyName, string languageCode)
        {
            string path;

            //This is to prevent from error - Hosting environment not initialized
            try
            {
                path = HttpContext.Current.Server.MapPath("~") + @"Utils/TextResource_" + languageCode.ToUpper() + ".xml";
            }
            catch
            {
                path = ConfigurationManager.AppSettings["baseApiUrl"].ToString() + @"Utils/TextResource_" + languageCode.ToUpper() + ".xml";
            }

            try
            {
                XDocument doc = XDocument.Load(path);
                return Convert.ToString(doc.Root.Element(keyName).Value).Trim();
            }
            catch
            {
                return "";
            }
        }

        public static string GetSMSBody(string keyName, string languageCode)
        {
            string path;

            //This is to prevent from error - Hosting environment not initialized
            try
            {
                path = HttpContext.Current.Server.MapPath("~") + @"SMSContent/SMSContent_" + languageCode.ToUpper() + ".xml";
            }
            catch
            {
                path = ConfigurationManager.AppSettings["baseApiUrl"].ToString() + @"SMSContent/SMSContent_" + languageCode.ToUpper() + ".xml";
            }

            try
            {
                XDocument doc = XDocument.Load(path);
                return Convert.ToString(doc.Root.Element(keyName).Value).Trim();
            }
            catch
            {
                return "";
            }
        }
        #endregion
    }
}
