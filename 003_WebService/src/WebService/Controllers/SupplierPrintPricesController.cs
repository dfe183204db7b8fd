/*
 * Handles supplier print prices: a paged list filtered by many optional query values, plus create,
 * update and delete. The list action reads its filters through QueryStringHelper and its page
 * settings from ApplyPaging. It moves the total count from the rows into the paging wrapper and
 * clears it on each row. Create, update and delete check the id first, then map the integer code
 * from SupplierPrintPrices to a bool or, for a duplicate description, to a 400 response.
 */
using DataLayer;
using Models;
using WebService.Utils;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using System;

namespace WebService.Controllers
{
    public class SupplierPrintPricesController : BaseController<SupplierPrintPrice>
    {

        public BasePagingClass<SupplierPrintPrice> GetSupplierPrintPrices()
        {
            // Get the language_id
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            // translations is true only for "true" in any letter case, and it is passed to the
            // data layer together with the route language_id.
            bool translations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            int? supplierID = QueryStringHelper.GetInt(HttpContext.Current, "SupplierID");
            int? supplierPrintPriceID = QueryStringHelper.GetInt(HttpContext.Current, "SupplierPrintPriceID");
            int? logoTypeID = QueryStringHelper.GetInt(HttpContext.Current, "LogoTypeID");
            int? logoMaxAreaID = QueryStringHelper.GetInt(HttpContext.Current, "LogoMaxAreaID");
            int? noOfColors = QueryStringHelper.GetInt(HttpContext.Current, "NoOfColors");
            int? logoPositionID = QueryStringHelper.GetInt(HttpContext.Current, "LogoPositionID");
            string description = QueryStringHelper.GetString(HttpContext.Current, "Description");
            int? handlingCostTypeID = QueryStringHelper.GetInt(HttpContext.Current, "HandlingCostTypeID");
            int? targetCurrencyID = QueryStringHelper.GetInt(HttpContext.Current, "TargetCurrencyID");

            BasePagingClass<SupplierPrintPrice> bpg = base.ApplyPaging("SupplierPrintPrice");

            var spDAL = new SupplierPrintPrices();

            var spdLL = spDAL.GetSupplierPrintPrices(language_id, translations, bpg.PageSize, bpg.PageIndex, supplierID, supplierPrintPriceID, logoTypeID, logoMaxAreaID, noOfColors, logoPositionID, description, handlingCostTypeID, targetCurrencyID);

            if (spdLL.Count == 0)
            {
                bpg.TotalItemsCount = 0;
            }
            else
            {
                // The total is read from row 0, with null becoming 0; an empty page keeps it at 0
                // while ItemsCollection still receives the empty list.
                bpg.TotalItemsCount = spdLL[0].TotalItemsCount.HasValue ? spdLL[0].TotalItemsCount.Value : 0;
                // Select is lazy, so ToList is what runs the lambda; it sets TotalItemsCount to
                // null on each row after the total was copied, and the list it builds is
                // discarded.
                spdLL.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            }

            bpg.ItemsCollection = spdLL;

            return bpg;
        }

        [HttpPost]
        public bool CreateSupplierPrintPrice(SupplierPrintPrice spp)
        {
            ModelStateDictionary modelState = new ModelStateDictionary();

            // Any non-null SupplierPrintPriceID ends in a 400, since the first test alone is then
            // true; when the id is null the second test is false, so only a request with no id
            // passes.
            if (spp.SupplierPrintPriceID != null || spp.SupplierPrintPriceID >= 0)
            {
                modelState.AddModelError("SupplierPrintPrice.Error", "SupplierPrintPriceID should not be passed in create Print price API");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }

            int? operationResult = new SupplierPrintPrices().CreateSupplierPrintPrice(spp);

            // Code 2 means a duplicate description and ends in a 400; 1 returns true; any other
            // value, null included, returns false.
            if (operationResult == 2)
            {
                modelState.AddModelError("SupplierPrintPrice.Error", "Duplicate Print price Description found");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }
            else if (operationResult == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [HttpPut]
        public bool UpdateSupplierPrintPrice(SupplierPrintPrice spp)
        {
            ModelStateDictionary modelState = new ModelStateDictionary();

            // Both null and 0 count as no id and end in a 400 before the data layer is called.
            if (spp.SupplierPrintPriceID == null || spp.SupplierPrintPriceID == 0)
            {
                modelState.AddModelError("SupplierPrintPrice.Error", "SupplierPrintPriceID not passed in Update Print price API");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }

            int? operationResult = new SupplierPrintPrices().UpdateSupplierPrintPrice(spp);

            if (operationResult == 2)
            {
                modelState.AddModelError("SupplierPrintPrice.Error", "Duplicate Print price Description found");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }
            else if (operationResult == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [HttpDelete]
        [Route("api/{language_id}/SupplierPrintPrices/{SupplierPrintPriceID}")]
        public bool DeleteSupplierPrintPrice(int SupplierPrintPriceID)
        {
            ModelStateDictionary modelState = new ModelStateDictionary();

            if (SupplierPrintPriceID == 0)
            {
                modelState.AddModelError("SupplierPrintPrice.Error", "SupplierPrintPriceID not passed in delete Print price API");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }

            int? operationResult = new SupplierPrintPrices().DeleteSupplierPrintPrice(SupplierPrintPriceID);

            // A null result compares as false, so null and any value of 0 or less both give false.
            if (operationResult > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

}
