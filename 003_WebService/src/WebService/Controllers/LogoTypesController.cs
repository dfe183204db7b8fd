/*
 * Serves logo types over Web API as a full list, a single item or blank template, a paginated list
 * for data tables, a name lookup for autocomplete, and create, update and delete. Each action
 * reads the language from the route value language_id and optional filters from the query string.
 * It passes them to a new DataLayer.LogoTypes instance created inside that call, so the controller
 * keeps no fields between requests. Create and update run isLogoTypeValid first, and a failure is
 * logged and answered with 400 and the collected model errors. A missing single item is logged and
 * answered with 404.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using WebService.Utils;

namespace WebService.Controllers
{
    public class LogoTypesController : BaseController<Models.LogoType>
    {
        public List<Models.LogoType> GetLogoTypes()
        {
            // A missing language_id stays null and is passed to the data layer as null; the as
            // cast also yields null for a non-string route value.
            string languageIDstr = RequestContext.RouteData.Values["language_id"] == null ? null : RequestContext.RouteData.Values["language_id"] as string;

            // Translations are on only when the query value is the text true in any letter case;
            // absence or any other text turns them off.
            bool includeTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            int? supplierID = null;
            // A supplierID that is missing or not a valid int is ignored rather than rejected, so
            // the query runs without a supplier filter.
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int supplierIDInt))
            {
                supplierID = supplierIDInt;
            }
            bool includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);
            //Request must not include any body.
            var taskList = new DataLayer.LogoTypes().getLogoTypes(languageIDstr, includeTranslations, supplierID, includeDeleted);

            // An empty result is replaced by a new empty list, and a non-empty one is returned
            // exactly as the data layer built it.
            if (taskList.Count == 0)
            {
                return new List<Models.LogoType>();
            }
            return taskList;
        }

        public Models.LogoType GetLogoType(int id)
        {
            string languageIDstr = RequestContext.RouteData.Values["language_id"] == null ? null : RequestContext.RouteData.Values["language_id"] as string;
            bool includeTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            Models.LogoType oLogoType;
            // Id 0 is not a lookup: it yields an unsaved template marked CreateOrUpdate with the
            // default translation set for LogoTypes, so a client can fill in a new record. The
            // language and translations flags play no part in this branch.
            if (id == 0)
            {
                oLogoType = new Models.LogoType { Action = Models.ActionOptions.CreateOrUpdate };
                oLogoType.Translations = new DataLayer.Translations().GetDefaultTranslations("LogoTypes");
            }
            else
            {
                oLogoType = new DataLayer.LogoTypes().getLogoType(id, languageIDstr, includeTranslations);
            }

            // Only the lookup branch can produce null here, and that request is logged and ends as
            // 404.
            if (oLogoType == null)
            {
                //Log.
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Logo type not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Logo type not found."));
            }

            return oLogoType;
        }


        #region Datatables Api - Pagination

        [HttpGet]
        [Route("api/{language_id}/LogoTypesWithPagination")]
        public Models.BasePagingClass<Models.LogoType> GetLogoTypesWithPagination()
        {
            string languageIDstr = RequestContext.RouteData.Values["language_id"] as string;

            bool includeTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int supplierIDInt))
            {
                supplierID = supplierIDInt;
            }
            bool includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);
            //Request must not include any body.

            int? logoTypeID = QueryStringHelper.GetInt(HttpContext.Current);
            string name = QueryStringHelper.GetString(HttpContext.Current);

            string entityName = "LogoTypes";
            // ApplyPaging supplies PageSize and PageIndex for the data-layer call, and the same
            // object becomes the response once its total and items are filled in.
            var pagingObj = ApplyPaging(entityName);

            var taskList = new DataLayer.LogoTypes().getLogoTypesWithPagination(languageIDstr, includeTranslations, supplierID,  pagingObj.PageSize, pagingObj.PageIndex, logoTypeID, includeDeleted, name);

            if (taskList.Count == 0)
            {
                pagingObj.TotalItemsCount = 0;
            }
            else
            {
                // Every row carries the full match count, so the first row's value is the total.
                // For example, 10 rows each holding 57 give TotalItemsCount 57, and a null count
                // gives 0.
                pagingObj.TotalItemsCount = taskList[0].TotalItemsCount == null ? 0: taskList[0].TotalItemsCount.Value;
                // Clears the count on every row so it appears once, on the paging object; ToList
                // is what makes the lazy Select actually run its setter.
                taskList.Select(lt => { lt.TotalItemsCount = null; return lt; }).ToList();
            }
            pagingObj.ItemsCollection = taskList;

            return pagingObj;
        }

        #endregion

        /// <summary>
        /// name is bound from the query string and sent with the same language, translations,
        /// supplierID and deleted filters used by the list action.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/AutoCompleteLogoTypes")]
        public List<Models.LogoType> GetLogoTypesByName(string name)
        {
            string languageIDstr = RequestContext.RouteData.Values["language_id"] == null ? null : RequestContext.RouteData.Values["language_id"] as string;

            bool includeTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            bool includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current); ;
            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int supplierIDInt))
            {
                supplierID = supplierIDInt;
            }

            var taskList = new DataLayer.LogoTypes().getLogoTypesByName(languageIDstr, includeTranslations, supplierID, name, includeDeleted);

            if (taskList.Count == 0)
            {
                return new List<Models.LogoType>();
            }
            return taskList;
        }

        public int? CreateLogoType (Models.LogoType logoType)
        {
            //Check if object is valid.
            if (!isLogoTypeValid(logoType, out ModelStateDictionary ms))
            {
                //Sending error message.
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            // The nullable int from the data layer is passed back to the client unchanged.
            return new DataLayer.LogoTypes().createLogoType(logoType);

        }

        /// <summary>
        /// The route id, not any id inside the body, is given to the data layer together with the
        /// body.
        /// </summary>
        public bool UpdateLogoType(int id, Models.LogoType logoType)
        {
            //Check if object is valid.
            if (!isLogoTypeValid(logoType, out ModelStateDictionary ms))
            {
                //Sending error message.
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            return new DataLayer.LogoTypes().updateLogoType(logoType, id);
        }

        public bool DeleteLogoType(int id)
        {
            // No validation or existence check happens before the delete; the data layer's bool is
            // the response.
            return new DataLayer.LogoTypes().deleteLogoType(id);
        }


        /// <summary>
        /// Errors are gathered in ms so the caller can send them all in one 400 response. The
        /// method returns false exactly when ms holds at least one error.
        /// </summary>
        private bool isLogoTypeValid(Models.LogoType logoType, out ModelStateDictionary ms)
        {
            bool value = true;
            ms = new ModelStateDictionary();

            //Required validations
            if (logoType.Translations == null || logoType.Translations.Count == 0)
                ms.AddModelError("logoType.Translations", "Logo type translations are required.");
            else
            {
               // Only English LogoTypeName entries with a blank value fail here. A translation set
               // that has no English LogoTypeName entry passes this check.
               if(logoType.Translations.Count(x => x.PropertyName == "LogoTypeName" && x.LanguageCode == "en" && string.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                    ms.AddModelError("logoType.Translations.LogoTypeName", "The LogoTypeName field is required for English language.");
            }

            if (ms.Count > 0)
                return false;

            return value;
        }



    }
}
