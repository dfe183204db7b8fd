/*
 * Exposes paged listing, create-or-update, delete and reordering of footer links, and passes the
 * storage work to the FooterLinks data class. Listing builds its filters from the route language
 * and the query string, lets the base controller's ApplyPaging fill in page index and size, then
 * takes the total count from the first returned row. Saving runs isFooterLinkValid first, and if
 * that fails it logs the model errors at Warn level and answers 400. The data layer's integer
 * results become messages: 1 and 2 for saves, and -1, 0 or a positive value for position changes.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using DataLayer;
using log4net.Core;
using Models;
using WebService.Utils;

namespace WebService.Controllers
{
	public class FooterLinksController : BaseController<FooterLink>
    {
        public BasePagingClass<FooterLink> GetFooterLinks()
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            // The translations flag is true only when the value is true in any letter case. Any
            // other value, or no value, means false.
            bool IsTranslations = (HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true");
            int? CustomerId = null;
            int CustomerID;
            // A customerID that is absent or not an integer leaves CustomerId null, and null is
            // what reaches the data layer.
            if (HttpContext.Current.Request.QueryString["customerID"] != null &&
                int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out CustomerID))
            {
                CustomerId = CustomerID;
            }
            int? footerLinkId = QueryStringHelper.GetInt(HttpContext.Current, "footerLinkID");
            bool? includeChildCustomers = QueryStringHelper.GetBool(HttpContext.Current, "includeChildCustomers");

            BasePagingClass<FooterLink> FooterLinkData = ApplyPaging("FooterLink");

            var FooterLinks = new FooterLinks().getFooterLinks(FooterLinkData.PageIndex, FooterLinkData.PageSize, language_id, IsTranslations, CustomerId, footerLinkId, includeChildCustomers);

            if (FooterLinks.Count == 0)
            {
                FooterLinkData.TotalItemsCount = 0;
            }
            else
            {
                // Each row carries the total for the whole query, so the first row's value becomes
                // the page total, with null counted as 0.
                FooterLinkData.TotalItemsCount = FooterLinks[0].TotalItemsCount == null ? 0 : (int)FooterLinks[0].TotalItemsCount;
                // Clears the per-row total so it is not repeated in every item. ToList is what
                // makes the lazy Select run, and its result is discarded because the lambda
                // changes the items in place.
                FooterLinks.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            }

            FooterLinkData.ItemsCollection = FooterLinks;
            return FooterLinkData;
        }

        [System.Web.Http.HttpPost]
        public string UpdateFooterLink(FooterLink FooterLink)
        {
            string result = string.Empty;
            ModelStateDictionary ms;
            bool isValid = isFooterLinkValid(FooterLink, out ms);
            if (!isValid)
            {
                CommonUtils.Log4NetWriteRequestLog(System.Web.HttpContext.Current.Request.HttpMethod, System.Web.HttpContext.Current.Request.Path, System.Web.HttpContext.Current.Request.Url.ToString(), ms, Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            // 1 means a new link was created and 2 means an existing one was updated. Any other
            // value returns an empty string rather than an error.
            int isSaveSuccess = new FooterLinks().updateFooterLink(FooterLink);

            if (isSaveSuccess == 1)
            {
                result = $"FooterLink successfully created";
            }
            else if (isSaveSuccess == 2)
            {
                result = $"FooterLink successfully updated";
            }
            return result;
        }

        [System.Web.Http.HttpDelete]
        [System.Web.Http.Route("api/{language_id}/FooterLink/{id}")]
        public bool DeleteFooterLink(int id)
        {
            // The data layer's result is returned as is, without turning false into an error
            // response.
            bool result = new FooterLinks().deleteFooterLink(id);
            return result;
        }

        /// <summary>
        /// The checks are chained with else, so at most one error is added: missing translations
        /// first, then a blank English description, then a blank English URL. Only English entries
        /// that exist and are blank fail, so a link whose translations are all fr passes.
        /// </summary>
        private bool isFooterLinkValid(FooterLink footerLink, out ModelStateDictionary ms)
        {
            bool status = true;
            ms = new ModelStateDictionary();

            if (footerLink.Translations == null || footerLink.Translations.Count == 0)
                ms.AddModelError("footerLink.Translations", "footer translations are required.");
            else if (footerLink.Translations.Count(x => x.PropertyName == "FooterLinkDescription" && x.LanguageCode == "en"
              && string.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                ms.AddModelError("footerLink.Translations.FooterLinkDescription", "The Footer Link Description field is required for English language.");
            else if (footerLink.Translations.Count(x => x.PropertyName == "FooterLinkURL" && x.LanguageCode == "en"
           && string.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                ms.AddModelError("footerLink.Translations.FooterLinkURL", "The Footer Link URL field is required for English language.");

            if (ms.Count > 0)
                status = false;

            return status;
        }


        [System.Web.Http.HttpPut]
        [System.Web.Http.Route("api/{language_id}/FooterLink/changePosition")]
        public string changePosition(FooterLinkPostion flp)
        {
            ModelStateDictionary mdo = new ModelStateDictionary();
            // Moving a link to its current position is rejected before any storage call.
            if (flp.DesiredPosition == flp.CurrentPosition)
            {
                mdo.AddModelError("FooterLink", "No changes applied. Since Moving to same position.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, mdo));
            }
            int isSaveSuccess = new FooterLinks().changePosition(flp);
            string result = string.Empty;
            // -1 from the data layer gets the same same-position message. A value below -1 matches
            // no branch and returns an empty string.
            if (isSaveSuccess == -1)
            {
                mdo.AddModelError("FooterLink", "No changes applied. Since Moving to same position.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, mdo));
            }
            else if (isSaveSuccess > 0)
            {                
                result = $"Position changed successfully.";
            }
            else if (isSaveSuccess == 0)
            {
                mdo.AddModelError("FooterLink", "Update Failed. Position not changed.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, mdo));
            }
            return result;
        }
    }
}
