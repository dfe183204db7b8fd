/*
 * Returns the default translations for the object type named in the objectType query value, or
 * null when that value is absent.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using DataLayer;
using Models;

namespace WebService.Controllers
{
    public class TranslationsController : ApiController
    {
        public List<Translation> GetTranslations()
        {
            if (HttpContext.Current.Request.QueryString["objectType"] == null)
                return null;

            List<Translation> ProductTranslation = new Translations().GetDefaultTranslations(HttpContext.Current.Request.QueryString["objectType"].ToString());

            // An empty result is replaced by a new empty list before returning, so the caller sees
            // an empty collection.
            if (ProductTranslation.Count == 0)
            {
                List<Translation> list = new List<Translation>();
                return list;
            }
            else
            {
                return ProductTranslation;
            }
        }
    }


}
