/*
 * Exposes claim operations over ASP.NET Web API: paged folder listings, single-claim lookup,
 * create, update, delete, per-status counts, marking as read and listing claim types. Each action
 * creates a new Claims data-layer object per call and passes it the request's arguments, so the
 * actions share no state between calls. The listing actions take page size and index from
 * ApplyPaging, read the language from the language_id route value, and copy the total count from
 * the first returned row into the paging wrapper. The write actions check the incoming claim first
 * and reject bad input with an HttpResponseException before the data layer is reached.
 */
using DataLayer;
using log4net;
using Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    /// <summary>
    /// Actions return model objects directly for Web API to serialize; errors reach the client as
    /// HttpResponseException responses or as plain exceptions.
    /// </summary>
    public class ClaimsController : BaseController<Claim>
    {

        #region       ////     GET OPERATIONS    ////

        /// <summary>
        /// Retrieve all user claims.
        /// </summary>
        /// <param name="user_id">User identifier</param>
        /// <returns>List of Claims with pagination</returns>
        public BasePagingClass<Claim> GetAllClaims(int user_id, int customerId)
        {
            // ApplyPaging supplies the PageSize and PageIndex that are passed unchanged to the
            // data layer below, and every listing action repeats this pattern.
            BasePagingClass<Claim> basecls = this.ApplyPaging("Claims");
            // Starts as an empty list, so a user_id of 0 skips the query and still gives an empty
            // page.
            List<Claim> claims = new List<Claim>();
            // The language comes from the {language_id} route segment; the as cast gives null when
            // the value is missing, and that null is passed on unchanged.
            string languageID = base.RequestContext.RouteData.Values["language_id"] as string;

            if (user_id != 0)
            {
                claims = new Claims().getAllUserClaims(user_id, customerId, basecls.PageSize, basecls.PageIndex, languageID);
            }
            // Covers both a null result from the data layer and an empty page; in either case the
            // total is reported as 0.
            if (claims == null || claims.Count == 0)
            {
                basecls.TotalItemsCount = 0;
                // The collection is set to whatever came back, so a null result from the data
                // layer leaves ItemsCollection null.
                basecls.ItemsCollection = claims;
                return basecls;
            }
            // The total across all pages is read from the first row only: a page of 10 rows whose
            // first row carries 37 gives TotalItemsCount 37, and a null there gives 0.
            basecls.TotalItemsCount = claims[0].TotalItemsCount == null ? 0 : (int)claims[0].TotalItemsCount;
            basecls.ItemsCollection = claims;
            return basecls;
        }

        /// <summary>
        /// Retrieve sent claims for the user.
        /// </summary>
        public BasePagingClass<Claim> GetSentClaims(int user_id, int customerId, bool send)
        {
            BasePagingClass<Claim> basecls = this.ApplyPaging("Claims");
            List<Claim> claims = new List<Claim>();
            string languageID = base.RequestContext.RouteData.Values["language_id"] as string;


            // The flag test holds for either value of send, so only a non-zero user_id decides
            // whether getSentClaims runs.
            if (user_id != 0 && (send == true || send == false))
            {
                claims = new Claims().getSentClaims(user_id, customerId, basecls.PageSize, basecls.PageIndex, languageID);
            }
            if (claims == null || claims.Count == 0)
            {
                basecls.TotalItemsCount = 0;
                basecls.ItemsCollection = claims;
                return basecls;
            }
            basecls.TotalItemsCount = claims[0].TotalItemsCount == null ? 0 : (int)claims[0].TotalItemsCount;
            basecls.ItemsCollection = claims;
            return basecls;
        }

        /// <summary>
        /// Retrieve received claims for the user.
        /// </summary>
        public BasePagingClass<Claim> GetInboxClaims(int user_id, int customerId, bool inbox)
        {
            BasePagingClass<Claim> basecls = this.ApplyPaging("Claims");
            List<Claim> claims = new List<Claim>();
            string languageID = base.RequestContext.RouteData.Values["language_id"] as string;

            // As in the sent listing, only user_id decides whether the inbox query runs; the inbox
            // flag does not change the result.
            if (user_id != 0 && (inbox == true || inbox == false))
            {
                claims = new Claims().getInboxClaims(user_id, customerId, basecls.PageSize, basecls.PageIndex, languageID);
            }
            if (claims == null || claims.Count == 0)
            {
                basecls.TotalItemsCount = 0;
                basecls.ItemsCollection = claims;
                return basecls;
            }
            basecls.TotalItemsCount = claims[0].TotalItemsCount == null ? 0 : (int)claims[0].TotalItemsCount;
            basecls.ItemsCollection = claims;
            return basecls;
        }

        /// <summary>
        /// Retrieve drafts claims for the user.
        /// </summary>
        public BasePagingClass<Claim> GetDraftsClaims(int user_id, int customerId, bool drafts)
        {
            BasePagingClass<Claim> basecls = this.ApplyPaging("Claims");
            List<Claim> claims = new List<Claim>();
            string languageID = base.RequestContext.RouteData.Values["language_id"] as string;

            // Only user_id decides whether the query runs; the drafts flag does not affect it.
            if (user_id != 0 && (drafts == true || drafts == false))
            {
                claims = new Claims().getDraftsClaims(user_id, customerId, basecls.PageSize, basecls.PageIndex, languageID);
            }
            if (claims == null || claims.Count == 0)
            {
                basecls.TotalItemsCount = 0;
                basecls.ItemsCollection = claims;
                return basecls;
            }
            basecls.TotalItemsCount = claims[0].TotalItemsCount == null ? 0 : (int)claims[0].TotalItemsCount;
            basecls.ItemsCollection = claims;
            return basecls;
        }

        /// <summary>
        /// Retrieve related claims for the user.
        /// </summary>
        /// <param name="claim_id">Claim identifier</param>
        public BasePagingClass<Claim> GetRelatedClaims(int claim_id, bool related, int customerId)
        {
            BasePagingClass<Claim> basecls = this.ApplyPaging("Claims");
            List<Claim> claims = new List<Claim>();
            string languageID = base.RequestContext.RouteData.Values["language_id"] as string;

            // Keyed on claim_id rather than on a user, so a claim_id of 0 returns an empty page
            // with total 0.
            if (claim_id != 0 && (related == true || related == false))
            {
                claims = new Claims().getRelatedClaims(claim_id, customerId, basecls.PageSize, basecls.PageIndex, languageID);
            }
            if (claims == null || claims.Count == 0)
            {
                basecls.TotalItemsCount = 0;
                basecls.ItemsCollection = claims;
                return basecls;
            }
            basecls.TotalItemsCount = claims[0].TotalItemsCount == null ? 0 : (int)claims[0].TotalItemsCount;
            basecls.ItemsCollection = claims;
            return basecls;
        }

        /// <summary>
        /// Retrieve important claims for the user.
        /// </summary>
        public BasePagingClass<Claim> GetImportantClaims(int user_id, int customerId, bool important)
        {
            BasePagingClass<Claim> basecls = this.ApplyPaging("Claims");
            List<Claim> claims = new List<Claim>();
            string languageID = base.RequestContext.RouteData.Values["language_id"] as string;

            // Only user_id decides whether the query runs; the important flag does not affect it.
            if (user_id != 0 && (important == true || important == false))
            {
                claims = new Claims().getImportantClaims(user_id, customerId, basecls.PageSize, basecls.PageIndex, languageID);
            }
            if (claims == null || claims.Count == 0)
            {
                basecls.TotalItemsCount = 0;
                basecls.ItemsCollection = claims;
                return basecls;
            }
            basecls.TotalItemsCount = claims[0].TotalItemsCount == null ? 0 : (int)claims[0].TotalItemsCount;
            basecls.ItemsCollection = claims;
            return basecls;
        }

        /// <summary>
        /// Retrieve trash claims for the user.
        /// </summary>
        public BasePagingClass<Claim> GetTrashClaims(int user_id, int customerId, bool trash)
        {
            BasePagingClass<Claim> basecls = this.ApplyPaging("Claims");
            List<Claim> claims = new List<Claim>();
            string languageID = base.RequestContext.RouteData.Values["language_id"] as string;

            // Only user_id decides whether the query runs; the trash flag does not affect it.
            if (user_id != 0 && (trash == true || trash == false))
            {
                claims = new Claims().getTrashClaims(user_id, customerId, basecls.PageSize, basecls.PageIndex, languageID);
            }
            if (claims == null || claims.Count == 0)
            {
                basecls.TotalItemsCount = 0;
                basecls.ItemsCollection = claims;
                return basecls;
            }
            basecls.TotalItemsCount = claims[0].TotalItemsCount == null ? 0 : (int)claims[0].TotalItemsCount;
            basecls.ItemsCollection = claims;
            return basecls;
        }

        /// <summary>
        /// Retrieve claim by id
        /// </summary>
        /// <param name="claim_id">Claim Id</param>
        /// <returns>Claim Object</returns>
        public List<Claim> GetClaim(int claim_id)
        {
            string languageID = base.RequestContext.RouteData.Values["language_id"] as string;
            List<Claim> claim = new List<Claim>();
            // A claim_id of 0 leaves the empty list in place, which is not null, so the caller
            // gets an empty list instead of the exception below.
            if (claim_id != 0)
            {
                claim = new Claims().getClaim(claim_id, languageID);
            }
            // Only a null from getClaim raises this plain Exception; an empty list from the data
            // layer is returned unchanged.
            if (claim == null)
                throw new Exception("Claim doesn't Exist.");
            return claim;
        }

        #endregion

        #region       ////     POST OPERATIONS    ////
        /// <summary>
        /// Create new claim.
        /// </summary>
        /// <param name="claim">Claim Object</param>
        /// <returns>Response</returns>
        public Int32? PostClaim(Claim claim)
        {
            // A missing body is answered with a 404 error response carrying the message, as are
            // the other input checks in this controller.
            if (claim == null) { throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Claim is empty.")); }
            // Both quantities go through Convert.ToDecimal before they are compared, so defects
            // may equal the shipment but not exceed it: 100 shipped with 120 defective is
            // rejected, while 100 with 100 passes.
            if (Convert.ToDecimal(claim.QuantityOfWholeShipment) < Convert.ToDecimal(claim.QuantityOfDefectGoods))
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Claim quantity is not correct."));
            // The nullable id returned by createClaim goes back to the client unchanged.
            return new Claims().createClaim(claim);
        }

        #endregion

        #region       ////     PUT OPERATIONS    ////
        /// <summary>
        /// Update existing claim.
        /// </summary>
        /// <param name="claim">Claim Object</param>
        /// <returns>Response</returns>
        public Boolean? PutClaim(Claim claim)
        {
            if (claim == null) { throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Claim is empty.")); }
            // An update needs an existing claim id, so the data layer is never called without one.
            if (!claim.ClaimID.HasValue) { throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "ClaimID is empty.")); }

            // Counts how many folder flags are set to true; a null flag counts the same as false.
            int folderCount = 0;
            if (claim.ImportantForSender != null && claim.ImportantForSender == true)
                folderCount = folderCount + 1;
            if (claim.ImportantForReceiver != null && claim.ImportantForReceiver == true)
                folderCount = folderCount + 1;
            if (claim.Drafts != null && claim.Drafts == true)
                folderCount = folderCount + 1;
            if (claim.TrashForSender != null && claim.TrashForSender == true)
                folderCount = folderCount + 1;
            if (claim.TrashForReceiver != null && claim.TrashForReceiver == true)
                folderCount = folderCount + 1;

            // A claim may sit in at most one folder, so ImportantForSender and Drafts both true
            // gives a count of 2 and is rejected.
            if (folderCount > 1)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Claim can be only in one folder."));
            // An update must change something: with no folder flag set, a Status is required, so a
            // request carrying only ClaimID fails here.
            if (folderCount == 0 && claim.Status == null)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Claim is not updated."));

            // Reached with exactly one folder flag set, or with none plus a Status.
            return new Claims().updateClaim(claim);
        }

        #endregion

        #region       ////     DELETE OPERATIONS    ////

        /// <summary>
        /// Delete existing claim.
        /// </summary>
        /// <param name="id">Claim Identifier</param>
        public bool DeleteClaim(int id)
        {
            // No checks are made here; the id goes straight to deleteClaim and its bool result is
            // returned.
            return new Claims().deleteClaim(id);
        }

        #endregion

        /// <summary>
        /// Retrieve number of claims for user based on status.
        /// </summary>
        public Int32? GetClaimsNo(int user_id, string user_type, string status)
        {
            // Status is compared upper-cased against four accepted values, so "new" or "Resolved"
            // pass; any other value gets a 404 error response.
            if (status.ToUpper() != "NEW" && status.ToUpper() != "INPROGRESS" && status.ToUpper() != "RESOLVED" & status.ToUpper() != "RECENT")
            { throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Claim status is not correct.")); }

            // The data layer receives the upper-cased status, with user_id and user_type
            // unchanged.
            return new Claims().getClaimsNo(user_id, user_type, status.ToUpper());
        }

        /// <summary>
        /// Update claim seen status.
        /// </summary>
        [HttpPut]
        [Route("api/{language_id}/claims_setasread/{claim_id}")]
        public Boolean UpdateClaimSetAsRead(int claim_id)
        {
            // customerID is an optional query-string value; when it is absent or not an integer,
            // null is passed on instead of the request failing.
            int? customerId = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int t = 0;
                // For example, ?customerID=15 gives 15, while ?customerID=abc leaves customerId
                // null.
                if (int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out t))
                {
                    customerId = t;
                }
            }

            return new Claims().updateClaimSetAsRead(claim_id, customerId);
        }

        /// <summary>
        /// Retrieve claim types.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/claims/claimTypes")]
        public List<ClaimType> GetClaimTypes()
        {
            string languageID = base.RequestContext.RouteData.Values["language_id"] as string;

            // The claim types are localized by the route's language_id.
            List<ClaimType> list = new Claims().getClaimTypes(languageID);

            // An empty result is replaced by a new empty list; a non-empty list is returned as the
            // data layer built it.
            if (list.Count == 0)
            {
                List<ClaimType> clslist = new List<ClaimType>();
                return clslist;
            }
            return list;
        }

    }

}
