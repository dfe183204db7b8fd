/*
 * Exposes HTTP endpoints for reading, creating, updating, deleting and reordering billboard ads
 * under a language-prefixed route. Each action creates its own BillboardAds data-layer object and
 * passes its arguments to it, so no state is shared between requests. Only the position change
 * does its own checking: it rejects a no-op move up front and turns the data layer's integer
 * result into a message or a 400 error.
 */
namespace WebService.Controllers
{
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Web;
    using System.Web.Http;
    using System.Web.Http.ModelBinding;
    using DataLayer;
    using Models;

    /// <summary>
    /// Billboard API Controller
    /// </summary>
    /// <seealso cref="WebService.Controllers.BaseController{Models.BillboardAd}" />
    public class BillboardController : BaseController<BillboardAd>
    {
        /// <summary>
        /// Returns the with BillboardAdID.
        /// </summary>
        /// <param name="billboardAdID">The BillboardAdID.</param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/{language_id}/billboard/{billboardAdID}")]
        public BillboardAd GetBillboardAd(int billboardAdID)
        {
            // The ad id is passed along with fixed arguments to the general ad query.
            List<BillboardAd> billboardAds = new BillboardAds().getBillboardAds(1, 1, billboardAdID, null, false, null, null);

            // Zero or several matches both give null, so a missing id does not raise an error.
            return (billboardAds.Count == 1) ? billboardAds[0] : null;
        }

        /// <summary>
        /// Posts the billboard ads.
        /// </summary>
        /// <param name="ads">The ads.</param>
        [HttpPost]
        [Route("api/{language_id}/billboard/add/{customerId}")]
        public void CreateBillboardAds(int customerId, List<BillboardAd> ads)
        {
            // The whole list goes to the data layer in one call, and the caller gets no result
            // back.
            new BillboardAds().createBillboardAds(customerId, ads);
        }

        /// <summary>
        /// Posts the specified billboard ad.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="ad">The ad.</param>
        [HttpPost]
        [Route("api/{language_id}/billboard/{id}")]
        public bool UpdateBillboardAd(int id, BillboardAd ad)
        {
            // The data layer takes the ad first and the id second, the reverse of this action's
            // parameters.
            return new BillboardAds().updateBillboardAd(ad, id);
        }

        /// <summary>
        /// Deletes the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        [HttpDelete]

        [Route("api/{language_id}/billboard/{id}")]
        public bool DeleteBillboardAd(int id)
        {
            return new BillboardAds().deleteBillboardAd(id);
        }

        /// <summary>
        /// Changes the position.
        /// </summary>
        /// <param name="ad">The ad.</param>
        /// <returns></returns>
        [HttpPut]
        [Route("api/{language_id}/billboard/changePosition")]
        public string changePosition(BillBoardPostion ad)
        {
            // Errors added here become the body of the 400 response.
            ModelStateDictionary modelErrors = new ModelStateDictionary();
            // A move to the same position is rejected before the data layer is called.
            if (ad.DesiredPosition == ad.CurrentPosition)
            {
                modelErrors.AddModelError("billboard", "No changes applied. Since Moving to same position.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelErrors));
            }

            // The result is read as a code: -1 means the same position, a positive value means
            // success, and 0 means failure.
            var result = new BillboardAds().changePosition(ad);
            string msg = string.Empty;
            if (result == -1)
            {
                modelErrors.AddModelError("billboard", "No changes applied. Since Moving to same position.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelErrors));
            }
            else if (result > 0)
            {
                msg = "Position changed successfully.";
            }
            else if (result == 0)
            {
                modelErrors.AddModelError("billboard", "update failed. Please Pass Valid Customer Details");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelErrors));
            }

            // A result below -1 matches no branch, so an empty string is returned with no error.
            return msg;
        }
    }
}
