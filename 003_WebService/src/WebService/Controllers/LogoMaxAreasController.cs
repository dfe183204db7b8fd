/*
 * Exposes Web API endpoints for logo max area records. Each endpoint builds a new LogoMaxAreas
 * data-layer object and passes it values from the route, the body or the query string. Optional
 * integer filters such as supplierID are read straight from the current request's query string, so
 * they stay null when they are absent or not numeric. Duplicate-name result strings from create
 * and update become 400 responses, and a missing single record becomes a 404. List results have
 * TotalItemsCount cleared before they are returned, and the paged endpoint first copies that count
 * into the paging wrapper.
 */
using DataLayer;
using log4net;
using Models;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    /// <summary>
    /// Inherits ApplyPaging from BaseController&lt;LogoMaxArea&gt;, which the paged endpoint uses.
    /// </summary>
    public class LogoMaxAreasController : BaseController<LogoMaxArea>
    {
        public List<LogoMaxArea> GetLogoMaxAreas()
        {
            int? supplierID = null;
            // Both checks must pass: a missing key or a value like "abc" leaves supplierID null,
            // while "?supplierID=7" sets it to 7.
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int supplierIDparam))
            {
                supplierID = supplierIDparam;
            }

            List<LogoMaxArea> logoMaxAreasList = new LogoMaxAreas().getLogoMaxAreas(supplierID);
            // An empty result returns a fresh empty list and skips the clearing step.
            if (logoMaxAreasList.Count == 0)
            {
                return new List<LogoMaxArea>();
            }
            // Select is lazy, so ToList is what runs the lambda that sets TotalItemsCount to null
            // on every item; the list keeps the same objects.
            logoMaxAreasList.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            return logoMaxAreasList;
        }
        public LogoMaxArea GetLogoMaxArea(int id)
        {
            LogoMaxArea logoMaxArea = new LogoMaxAreas().getLogoMaxArea(id);

            // A null from the data layer is thrown as an HttpResponseException carrying 404, so
            // callers never receive a null body.
            if (logoMaxArea == null)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Logo max area not found."));
            }

            return logoMaxArea;
        }
        public string CreateLogoMaxArea(LogoMaxArea logoMaxArea)
        {
            var result = new LogoMaxAreas().createLogoMaxArea(logoMaxArea);

            System.Web.Http.ModelBinding.ModelStateDictionary errorMessage = new System.Web.Http.ModelBinding.ModelStateDictionary();
            // The data layer reports duplicates through these exact strings, and DS or WHS chooses
            // the message placed under the LogoMaxArea key of the 400 response. Any other string
            // is returned to the client unchanged.
            if (result == "ErrorDuplicateNameDS")
            {
                errorMessage.AddModelError("LogoMaxArea", "Logo Max Area cannot be created. Because there is another Logo Max Area with the same Name,Diameter and Surface");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errorMessage));
            }
            if (result == "ErrorDuplicateNameWHS")
            {
                errorMessage.AddModelError("LogoMaxArea", string.Format("Logo Max Area cannot be created. Because there is another Logo Max Area with the same Name,Width,Height and Surface"));
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errorMessage));
            }
            return result;
        }
        public string UpdateLogoMaxArea(int id, LogoMaxArea logoMaxArea)
        {
            // The data layer takes the entity first and the id second, the reverse of this
            // action's parameters; duplicates are mapped the same way as in create.
            var result = new LogoMaxAreas().updateLogoMaxArea(logoMaxArea, id);

            System.Web.Http.ModelBinding.ModelStateDictionary errorMessage = new System.Web.Http.ModelBinding.ModelStateDictionary();
            if (result == "ErrorDuplicateNameDS")
            {
                errorMessage.AddModelError("LogoMaxArea", "Logo Max Area cannot be updated. Because there is another Logo Max Area with the same Name,Diameter and Surface");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errorMessage));
            }
            if (result == "ErrorDuplicateNameWHS")
            {
                errorMessage.AddModelError("LogoMaxArea", string.Format("Logo Max Area cannot be updated. Because there is another Logo Max Area with the same Name,Width,Height and Surface"));
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errorMessage));
            }
            return result;
        }
        public bool DeleteLogoMaxArea(int id)
        {
            // The data layer's bool is returned as is, with no conversion to a status code.
            return new LogoMaxAreas().deleteLogoMaxArea(id);
        }
        [System.Web.Http.HttpGet]
        [System.Web.Http.Route("api/{language_id}/LogoMaxAreasWithPagination")]
        public BasePagingClass<LogoMaxArea> GetLogoMaxAreasWithPagination()
        {
            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int supplierIDparam))
            {
                supplierID = supplierIDparam;
            }
            int? countryID = Utils.QueryStringHelper.GetInt(HttpContext.Current, "");
            // ApplyPaging supplies PageSize and PageIndex and is also the object sent back as the
            // response.
            var paging = ApplyPaging("LogoMaxAreas");
            string Description = Utils.QueryStringHelper.GetString(HttpContext.Current, "Description");

            List<LogoMaxArea> logoMaxAreasList = new DataLayer.LogoMaxAreas().getLogoMaxAreasWithPagination(supplierID, countryID, paging.PageSize, paging.PageIndex, Description);
            // With no rows there is no item to read the count from, so the total is set to 0.
            if (logoMaxAreasList.Count == 0)
            {
                paging.TotalItemsCount = 0;
            }
            else
            {
                paging.TotalItemsCount = logoMaxAreasList[0].TotalItemsCount ?? 0; // it will set the value of the first item in the count, because all items have same value for count 
                // Clearing must come after the count is copied, or the total would be lost. For
                // example, three rows each carrying 42 give the wrapper TotalItemsCount 42 and
                // each item null.
                logoMaxAreasList.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            }
            paging.ItemsCollection = logoMaxAreasList;

            return paging;
        }
        [System.Web.Http.HttpGet]
        [System.Web.Http.Route("api/{language_id}/AutoCompleteLogoMaxAreas")]
        public List<LogoMaxArea> GetLogoMaxAreasByDescription(string description)
        {
            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int supplierIDparam))
            {
                supplierID = supplierIDparam;
            }

            // logoMaxAreaID is parsed the same way as supplierID: it stays null unless the query
            // value is a valid integer.
            int? logoMaxAreaID = null;
            if (HttpContext.Current.Request.QueryString["logoMaxAreaID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["logoMaxAreaID"].ToString(), out int logoMaxAreaIDval))
            {
                logoMaxAreaID = logoMaxAreaIDval;
            }

            List<LogoMaxArea> logoMaxAreasList = new LogoMaxAreas().getLogoMaxAreasByDescription(supplierID, logoMaxAreaID, description);
            if (logoMaxAreasList.Count == 0)
            {
                return new List<LogoMaxArea>();
            }
            logoMaxAreasList.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            return logoMaxAreasList;
        }
    }
}
