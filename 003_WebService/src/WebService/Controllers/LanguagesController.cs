/*
 * Serves language records. It lists them with optional customer, deleted and name-order filters,
 * reads one by id, and creates or updates one, each through a new DataLayer.Languages instance. Id
 * 0 is treated as a request for an empty Language, so only other ids reach the data layer and can
 * yield a 404.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public class LanguagesController : ApiController
    {
        /// <summary>
        /// Gets the languages.
        /// </summary>
        /// <returns></returns>
        public List<Language> GetLanguages()
        {
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerID))
                {
                    customerID = _customerID;
                }
            }
            // Both flags are true only for the text true in any letter case; anything else,
            // including absence, means false.
            bool deleted = (HttpContext.Current.Request.QueryString["deleted"] != null && HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true");
            bool isOrderbyName = (HttpContext.Current.Request.QueryString["isOrderbyname"] != null && HttpContext.Current.Request.QueryString["isOrderbyname"].ToString().ToLower() == "true");

            // The deleted and name-order flags are passed with customerID, which is null when
            // absent or not numeric.
            var languages = new DataLayer.Languages().getLanguages(deleted, customerID, isOrderbyName);
            if (languages.Count == 0)
            {
                return new List<Language>();
            }
            else
            {
                return languages;
            }
        }

        /// <summary>
        /// Gets the language.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        /// <exception cref="HttpResponseException">Not Found</exception>
        public Language GetLanguage(int id)
        {
            bool deleted = (HttpContext.Current.Request.QueryString["deleted"] != null && HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true");
            Language language;
            // Id 0 returns a blank Language without a lookup, so it never produces the not-found
            // response.
            if (id == 0)
            {
                language = new Language();
            }
            else
            {
                language = new DataLayer.Languages().getLanguage(id, deleted);
            }
            if (language == null)
            {
                // Reached only for a non-zero id whose lookup returned null; the miss is logged
                // first, then answered with 404.
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, System.Web.HttpContext.Current.Request.Path, System.Web.HttpContext.Current.Request.Url.ToString(), "Language not found.", HttpStatusCode.NotFound);

                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Language not found."));
            }

            return language;
        }

        /// <summary>
        /// Posts the language.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns></returns>
        public int? CreateLanguage(Language language)
        {
            // Returns the data layer's nullable result unchanged.
            return new DataLayer.Languages().createLanguage(language);
        }

        /// <summary>
        /// Puts the language.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="language">The language.</param>
        public void UpdateLanguage(int id, Language language)
        {
            // The data layer's result is not returned; as a void action, Web API answers with 204
            // No Content.
            new DataLayer.Languages().updateLanguage(language, id);
        }
    }
}
