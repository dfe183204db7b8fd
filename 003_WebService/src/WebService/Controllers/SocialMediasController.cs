/*
 * Returns the social media list as JSON, choosing deleted or non-deleted entries by a query flag.
 * The method builds the HTTP response itself: 200 with a JSON array when items exist, 204 with a
 * text message when none do, and 500 with the error message when anything throws.
 */
using DataLayer;
using Models;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    /// <summary>
    /// Control Class used to manage Customer SoicalMedias
    /// </summary>
    public class SocialMediasController : ApiController
    {
        /// <summary>
        /// Controller method to get the SoicalMedias
        /// </summary>
        public HttpResponseMessage GetSocialMedias()
        {
            try
            {
                HttpResponseMessage response;
                // Only "true" in any letter case selects deleted entries; a missing parameter or
                // any other value gives false.
                bool ResultType = HttpContext.Current.Request.QueryString["deleted"] != null && HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true" ? true : false;
                var result = (new SocialMedias()).GetSocialMedias(ResultType);

                if (result != null && result.Count > 0)
                {
                    response = new HttpResponseMessage();
                    // JArray.FromObject serializes the list with Newtonsoft.Json, so the content
                    // is a JSON array string sent as UTF-8.
                    response.Content = new StringContent(JArray.FromObject(result).ToString(), Encoding.UTF8,
                        "application/json");
                    response.StatusCode = HttpStatusCode.OK;
                }
                else
                {
                    response = new HttpResponseMessage();
                    response.Content = new StringContent("No Social Medias found", Encoding.UTF8,
                        "application/json");
                    response.StatusCode = HttpStatusCode.NoContent;
                }
                return response;
            }
            catch (Exception ex)
            {
                HttpResponseMessage response = new HttpResponseMessage();
                // The inner exception's message is used when there is one, so the response shows
                // the underlying cause rather than the wrapping exception.
                response.Content = new StringContent("OOPS Error- " + (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                response.StatusCode = HttpStatusCode.InternalServerError;
                return response;
            }
        }
    }
}
