/*
 * Exposes campaign operations over ASP.NET Web API by creating a CampaignBO in each action and
 * turning its results into HTTP responses. Write actions get an integer or boolean status from the
 * business object. Specific codes map to success, to a 400 error with a message raised through
 * HttpResponseException, or to a plain false. List actions read optional pageSize and pageIndex
 * (and, for campaigns, IsProductMap) from the current request's query string and pass them
 * straight to the business layer. A successful reward credit also sends notification mails through
 * UsersController.SendUserMail.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web;

namespace WebService.Controllers
{
    /// <summary>
    /// The controller holds no fields; each action creates its own CampaignBO.
    /// </summary>
    public class CampaignController : ApiController
    {
        
        [HttpPost]
        [Route("api/{language_id}/CreateCampaign")]
        public async Task<bool> CreateCampaign(Campaign ObjCampaign)
        {
            CampaignBO CBO = new CampaignBO();

            // Code 1 means created and 2 means the campaign already exists; any other value,
            // including 0, becomes a generic retry error.
            int res = await CBO.CreateCampaign(ObjCampaign);

            if (res == 1)
                return true;
            else if (res == 2)
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Campaign already Avaliable"));
            else
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please try again after sometime"));
        }

        [HttpPost]
        [Route("api/{language_id}/UpdateCampaign")]
        public async Task<bool> UpdateCampaign(Campaign ObjCampaign)
        {
            CampaignBO CBO = new CampaignBO();

            // Only a success flag comes back, so every failed update gets the same retry message.
            bool IsUpdated = await CBO.UpdateCampaign(ObjCampaign);

            if (IsUpdated == true)
                return true;
            else
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please try again after sometime"));
        }

        public async Task<List<Campaign>> GetCampaign()
        {
            // Both paging values start at 1 and stay 1 when the parameter is absent. If a value is
            // present but not an integer, int.TryParse sets it to 0, so pageSize=abc reaches
            // GetCampaigns as 0. No range check is applied.
            int PageSize = 1, PageIndex = 1;
            bool IsProductMap = false;

            if (HttpContext.Current.Request.QueryString["pageSize"] != null)
                int.TryParse(HttpContext.Current.Request.QueryString["pageSize"].ToString(), out PageSize);

            if (HttpContext.Current.Request.QueryString["pageIndex"] != null)
                int.TryParse(HttpContext.Current.Request.QueryString["pageIndex"].ToString(), out PageIndex);

            // Unlike the paging values, this uses Convert.ToBoolean, which accepts only "true" or
            // "false" in any letter case and throws FormatException for anything else, such as
            // "1".
            if (HttpContext.Current.Request.QueryString["IsProductMap"] != null)
                IsProductMap = Convert.ToBoolean(HttpContext.Current.Request.QueryString["IsProductMap"].ToString());

            return await new CampaignBO().GetCampaigns(PageSize, PageIndex, IsProductMap);
        }

        /// <summary>
        /// This action has no route attribute, and it returns whatever list the business layer
        /// yields for the id rather than a single Campaign.
        /// </summary>
        public async Task<List<Campaign>> GetCampaign(int Id)
        {
            return await new CampaignBO().GetCampaign(Id);
        }

        [HttpPost]
        [Route("api/{language_id}/Campaign/RewardPoints")]
        public async Task<bool> AddRewards(AddRewards ObjAddRewards)
        {
            CampaignBO CBO = new CampaignBO();

            // 0 means failure and 1 means the user already has this campaign. 2 means the points
            // were credited. Any other code returns false without an error.
            int res = await CBO.AddRewardPoints(ObjAddRewards);

            if (res == 0)
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please try after sometime"));
            else if (res == 1)
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Campaign already Added for the User"));
            else if (res == 2)
            {
                // On a fresh credit the user gets a welcome mail and then a reward-credit mail,
                // both with language "en" whatever language_id the route carries. The campaign id
                // and point count go with each, and true is returned once both calls return.
                new UsersController().SendUserMail("", "", ObjAddRewards.Email, "", "en", ObjAddRewards.UserId, "", "", false, false, "ChildWelcomeMail", false, "", ObjAddRewards.CampaignId, ObjAddRewards.RewardPoints);
                new UsersController().SendUserMail("", "", ObjAddRewards.Email, "", "en", ObjAddRewards.UserId, "", "", false, false, "RewardCreditSuccess", false, "", ObjAddRewards.CampaignId, ObjAddRewards.RewardPoints);
                return true;
            }
            else
                return false;
        }

        [HttpPost]
        [Route("api/{language_id}/Campaign/ExtraRewards")]
        public async Task<bool> AddExtraRewards(AddRewards ObjAddRewards)
        {
            CampaignBO CBO = new CampaignBO();

            // The codes follow AddRewards, except that 1 means the campaign is not available. Code
            // 2 sends only the reward-credit mail, without the welcome mail.
            int res = await CBO.AddExtraReward(ObjAddRewards);

            if (res == 0)
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please try after sometime"));
            else if (res == 1)
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Campaign not avaliable"));
            else if (res == 2)
            {
                new UsersController().SendUserMail("", "", ObjAddRewards.Email, "", "en", ObjAddRewards.UserId, "", "", false, false, "RewardCreditSuccess", false, "", ObjAddRewards.CampaignId, ObjAddRewards.RewardPoints);
                return true;
            }
            else
                return false;
        }

        [HttpGet]
        [Route("api/{language_id}/Campaign/MappedUserRewardList/{UserId}")]
        public async Task<List<CampaingMappedUser>> GetMappedRewardList(int UserId)
        {
            // Paging works as in GetCampaign: an absent value stays 1 and an unparsable one
            // becomes 0. UserId comes from the route.
            int PageSize = 1, PageIndex = 1;

            if (HttpContext.Current.Request.QueryString["pageSize"] != null)
                int.TryParse(HttpContext.Current.Request.QueryString["pageSize"].ToString(), out PageSize);

            if (HttpContext.Current.Request.QueryString["pageIndex"] != null)
                int.TryParse(HttpContext.Current.Request.QueryString["pageIndex"].ToString(), out PageIndex);

            return await new CampaignBO().GetMappedRewardList(PageSize, PageIndex, UserId);
        }

        [HttpGet]
        [Route("api/{language_id}/CampaignProduct/{UserId}/{CampaignId}/{ProductId}")]
        public async Task<bool> CreateCampaignProduct(int UserId, int CampaignId, int ProductId)
        {
            CampaignBO CBO = new CampaignBO();

            // The business call takes ProductId, CampaignId, UserId, the reverse of the route
            // order. Code 1 means the product is already mapped and becomes a 400; 2 gives true
            // and any other code gives false.
            int res = await CBO.CreateCampaignProduct(ProductId, CampaignId, UserId);

            if (res == 1)
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Product already Mapped"));

            return res == 2;
        }

        [HttpGet]
        [Route("api/{language_id}/DeleteProduct/{UserId}/{CampaignId}/{ProductId}")]
        public async Task<bool> DeleteMappedCampaignProduct(int UserId, int CampaignId, int ProductId)
        {
            CampaignBO CBO = new CampaignBO();

            // Same argument order and code scheme as CreateCampaignProduct, except that 1 is
            // reported as a generic retry error.
            int res = await CBO.DeleteCampaignProduct(ProductId, CampaignId, UserId);

            if (res == 1)
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please try again"));

            return res == 2;
        }

        [HttpGet]
        [Route("api/{language_id}/CampaignProductList")]
        public async Task<List<CampaingMappedUser>> GetCampaignProductList()
        {
            // Paging follows the other list actions; this overload applies no user or campaign
            // filter.
            int PageSize = 1, PageIndex = 1;

            if (HttpContext.Current.Request.QueryString["pageSize"] != null)
                int.TryParse(HttpContext.Current.Request.QueryString["pageSize"].ToString(), out PageSize);

            if (HttpContext.Current.Request.QueryString["pageIndex"] != null)
                int.TryParse(HttpContext.Current.Request.QueryString["pageIndex"].ToString(), out PageIndex);

            return await new CampaignBO().GetCampaignProductList(PageSize, PageIndex);
        }

        [HttpGet]
        [Route("api/{language_id}/CampaignProduct/{Campaignid}/{CustomerId}")]
        public async Task<List<CampaignProduct>> GetCampaignProductList(int Campaignid, int CustomerId)
        {
            // The fixed arguments true, null and null sit between the campaign id and the customer
            // id. This overload is reached through its own route template, not the parameterless
            // one's.
            return await new CampaignBO().GetCampaignProductList(Campaignid, true, null, null, CustomerId);
        }

        [HttpGet]
        [Route("api/{language_id}/UserCampaignList/{UserId}")]
        public async Task<List<CampaingMappedUser>> UserCampaignList(int UserId)
        {
            return await new CampaignBO().GetUserCampaignList(UserId);
        }

        [HttpPost]
        [Route("api/{language_id}/Banner4")]
        public async Task<List<CampaingMappedUser>> CreateBanner4Enquiry(int UserId)
        {
            // UserId is a simple int, so Web API binds it from the query string rather than the
            // request body. The action returns the same list as UserCampaignList.
            return await new CampaignBO().GetUserCampaignList(UserId);
        }
    }
}
