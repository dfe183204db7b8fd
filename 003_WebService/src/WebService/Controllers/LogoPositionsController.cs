/*
 * Serves logo positions over Web API: a plain list, a paged list, a description search, a single
 * item, and create, update and delete. Each read action takes language_id from route data and the
 * translations, deleted-record and supplierID options from the query string, then hands them to a
 * new LogoPositions data object. Create and update first run isLogoPositionValid, then turn the
 * data layer's sentinel result strings into 400 responses. List results have each item's
 * TotalItemsCount cleared; the paged action first copies that count from the first row into the
 * paging wrapper.
 */
using System;
using System.Collections.Generic;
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
    /// <summary>
    /// Inherits paging support from BaseController, used here through ApplyPaging and
    /// BasePagingClass.
    /// </summary>
    public class LogoPositionsController : BaseController<LogoPosition>
    {
        /// <summary>
        /// Get Logo Positions
        /// </summary>
        public List<LogoPosition> GetLogoPositions()
        {
            // The "as string" cast gives null when the route value is missing or is not a string,
            // and null is then passed on to the data layer.
            var language_id = RequestContext.RouteData.Values["language_id"] as string;

            var getTranslations = false;
            // Translations are included only when the value is "true" in any letter case; "TRUE"
            // counts, but "1" or "yes" leaves the flag false.
            if (HttpContext.Current.Request.QueryString["translations"] != null &&
                HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true")
            {
                getTranslations = true;
            }
            // Query string parameter to determine whether to include deleted records
            var includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);

            int? supplierID = null;
            int p1;
            // A missing or non-numeric supplierID stays null: "12" becomes 12, while "abc" is
            // ignored rather than rejected.
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && 
                Int32.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out p1))
            {
                supplierID = p1;
            }

            var logoPositions = new LogoPositions().getLogoPositions(language_id, getTranslations, supplierID, includeDeleted);
            // An empty result returns a new list instead of the list from the data layer.
            if (logoPositions.Count == 0)
            {
                var emptyResult = new List<LogoPosition>();
                return emptyResult;
            }
            else
            {
                // Select is lazy, so ToList is what runs the lambda; the items are changed in
                // place and the projected list is discarded.
                logoPositions.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
                return logoPositions;
            }
        }

        /// <summary>
        /// Get single LogoPosition item
        /// </summary>
        public LogoPosition GetLogoPosition(int id)
        {
            var language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Query string parameters
            var getTranslations = false;
            if (HttpContext.Current.Request.QueryString["translations"] != null &&
                HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true")
            {
                getTranslations = true;
            }

            LogoPosition logoPosition;
            // An id of 0 skips the database and returns a blank template marked for creation, with
            // default translations for "LogoPositions", so it never produces a 404.
            if (id == 0)
            {
                logoPosition = new LogoPosition();
                logoPosition.Action = ActionOptions.Create;
                logoPosition.Translations = new Translations().GetDefaultTranslations("LogoPositions");
            }
            else
            {
                logoPosition = new LogoPositions().getLogoPosition(id, language_id, getTranslations);

                if (logoPosition == null)
                {
                    // Throwing HttpResponseException ends the request with this 404 response.
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound,
                    "Logo position not found."));
                }
            }

            return logoPosition;
        }

        /// <summary>
        /// Create Logo Position
        /// </summary>
        public string CreateLogoPosition(LogoPosition logoPosition)
        {
            var result = string.Empty;

            ModelStateDictionary errors;
            // The out parameter is always assigned, so errors can be reused below to report
            // data-layer conflicts even when validation passes.
            bool valid = isLogoPositionValid(logoPosition, out errors);
            if (!valid)
            {
                //log the request
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), errors, Level.Warn);
                // Invalid input is logged at Warn level before the 400 carrying the model-state
                // errors is thrown.
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errors));
            }

            // The data layer reports a name clash through the string "ErrorDuplicateName"; any
            // other string is returned to the caller unchanged.
            result = new LogoPositions().createLogoPosition(logoPosition);

            if (result == "ErrorDuplicateName")
            {
                errors.AddModelError("LogoPositions", "Logo Position cannot be created. Because there is another Logo Position with the same Name.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errors));
            }

            return result;
        }

        /// <summary>
        /// The route id is passed to the data layer separately from the body; this method does not
        /// compare it with any id inside logoPosition.
        /// </summary>
        public string UpdateLogoPosition(int id, LogoPosition logoPosition)
        {
            var result = string.Empty;

            ModelStateDictionary errors;
            bool valid = isLogoPositionValid(logoPosition, out errors);
            if (!valid)
            {
                //log the request
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), errors, Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errors));
            }

            result = new LogoPositions().updateLogoPosition(logoPosition, id);

            if (result == "ErrorDuplicateName")
            {
                errors.AddModelError("LogoPositions", "Logo Position cannot be updated. Because there is another Logo Position with the same Name.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errors));
            }

            // A missing record is reported as 400 Bad Request, not 404.
            if (result == "ErrorRecordNotExist")
            {
                errors.AddModelError("LogoPositions", "Logo Position with that LogoPositionID doesn't exist in the database");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errors));
            }

            return result;
        }

        /// <summary>
        /// Returns the data layer's boolean directly, with no validation and no not-found response.
        /// </summary>
        public bool DeleteLogoPosition(int id)
        {
            var result = new LogoPositions().deleteLogoPosition(id);

            return result;
        }

        /// <summary>
        /// Requires a non-empty Translations list, and rejects it if any English
        /// LogoPositionDescription entry is blank. Only entries that are present are checked, so a
        /// list with no English description passes. Example: one entry {LogoPositionDescription,
        /// "en", " "} adds an error and makes the method return false.
        /// </summary>
        private bool isLogoPositionValid(LogoPosition logoPosition, out ModelStateDictionary ms)
        {
            var result = true;

            ms = new ModelStateDictionary();

            if (logoPosition.Translations == null || logoPosition.Translations.Count == 0)
                ms.AddModelError("logoPosition.Translations", "Logo position translations are required.");
            else
            {
                if (logoPosition.Translations.Count(x => x.PropertyName == "LogoPositionDescription" && x.LanguageCode == "en" && string.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                    ms.AddModelError("logoPosition.Translations.LogoPositionDescription", "The LogoPositionDescription field is required for English language.");
            }

            // Valid exactly when no errors were recorded.
            if (ms.Count > 0)
                result = false;

            return result;
        }

        /// <summary>
        /// Attribute routing places the paged list at its own URL under the language segment.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/LogoPositionsWithPagination")]
        public BasePagingClass<LogoPosition> GetLogoPositionsWithPagination()
        {
            var language_id = RequestContext.RouteData.Values["language_id"] as string;

            var getTranslations = false;
            if (HttpContext.Current.Request.QueryString["translations"] != null &&
                HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true")
            {
                getTranslations = true;
            }
            // Query string parameter to determine whether to include deleted records
            var includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);

            int? supplierID = null;
            int p1;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null &&
                Int32.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out p1))
            {
                supplierID = p1;
            }



            //Query string parameters
            var pageSize = QueryStringHelper.GetInt(HttpContext.Current, "");
            var id = QueryStringHelper.GetString(HttpContext.Current, "");

            //Apply Paging
            BasePagingClass<LogoPosition> basePagingClass = ApplyPaging("LogoPosition");

            // Page size and index come from the wrapper built by ApplyPaging; the other filters
            // match those of GetLogoPositions.
            var logoPosition = new
            LogoPositions().getLogoPositionsWithPagination(language_id,
                                                       getTranslations,
                                                       supplierID,
                                                       basePagingClass.PageSize,
                                                       basePagingClass.PageIndex,
                                                       pageSize,
                                                       includeDeleted,
                                                       id);
            // With no rows there is nothing to read a count from, so the total is set to 0
            // directly.
            if (logoPosition.Count == 0)
            {
                basePagingClass.TotalItemsCount = 0;
            }
            else
            {
                // Every row carries the overall match count, so the first row is enough; for
                // example, 10 rows each holding 57 give a total of 57, and a null count gives 0.
                basePagingClass.TotalItemsCount = logoPosition[0].TotalItemsCount ?? 0;

                // The count is cleared only after it has been copied into the wrapper; reversing
                // these steps would always make the total 0.
                logoPosition.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            }
            // The items are attached in both branches, so an empty page still returns an empty
            // collection.
            basePagingClass.ItemsCollection = logoPosition;

            return basePagingClass;
        }

        /// <summary>
        /// The simple-type description parameter is bound from the query string and passed on
        /// unchanged, even when it is null.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/AutoCompleteLogoPositions")]
        public List<LogoPosition> GetLogoPositionsByDescription(string description)
        {
            var language_id = RequestContext.RouteData.Values["language_id"] as string;

            var getTranslations = false;
            if (HttpContext.Current.Request.QueryString["translations"] != null &&
                HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true")
            {
                getTranslations = true;
            }
            // Query string parameter to determine whether to include deleted records
            var includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);

            int? supplierID = null;
            int p1;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null &&
                Int32.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out p1))
            {
                supplierID = p1;
            }

            // The same route and query options as GetLogoPositions are combined here with the
            // description filter.
            var logoPositions = new LogoPositions().getLogoPositionsByDescription(language_id, getTranslations, supplierID, description, includeDeleted);

            // Empty and non-empty results are handled as in GetLogoPositions: a fresh list, or
            // items with their counts cleared.
            if (logoPositions.Count == 0)
            {
                var emptyResult = new List<LogoPosition>();
                return emptyResult;
            }
            else
            {
                logoPositions.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
                return logoPositions;
            }
        }

    }
}
