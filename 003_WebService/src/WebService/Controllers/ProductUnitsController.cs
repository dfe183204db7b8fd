/*
 * Serves product units for the language taken from route data, with query-string switches for
 * translations and deleted units. Each action creates a new DataLayer.ProductUnits for the call.
 * Create and update first check the unit's translations; on failure they log a warning and throw a
 * 400 with the model errors. A lookup that finds nothing is logged as an error and answered with a
 * 404.
 */
using Models;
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
    public class ProductUnitsController : ApiController
    {
        public List<ProductUnit> GetProductUnits()
        {
            // The `as String` cast gives null when the route value is missing or is not a string,
            // and that null is passed on to the data layer.
            var language_id = Request.GetRouteData().Values["language_id"] as String;

            // True only when the "translations" query value, lowercased, equals "true". For
            // example, ?translations=TRUE gives true, while ?translations=1 or no parameter gives
            // false.
            bool includeTranslations = (HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true");
            bool includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);

            List<ProductUnit> units = new DataLayer.ProductUnits().getProductUnits(language_id, includeTranslations, includeDeleted);

            // An empty result is answered with a new empty list rather than the list the data
            // layer returned.
            if (units.Count == 0)
            {
                List<ProductUnit> units1 = new List<ProductUnit>();
                return units1;
            }
            else
                return units;
        }

        public ProductUnit GetProductUnit(int id)
        {
            var language_id = Request.GetRouteData().Values["language_id"] as String;
            bool includeTranslations = (HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true");
            ProductUnit unit = new DataLayer.ProductUnits().getProductUnit(id, language_id, includeTranslations);

            // A null from the data layer means no unit with this id, so the request is logged with
            // NotFound before the 404 is thrown.
            if (unit == null)
            {
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                            HttpContext.Current.Request.Url.ToString(), "Product unit not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product unit not found."));
            }
            return unit;
        }


        public string CreateProductUnit(ProductUnit productUnit)
        {
            ModelStateDictionary ms;
            if (!isProductUnitValid(productUnit, out ms))
            {
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                        HttpContext.Current.Request.Url.ToString(), ms, log4net.Core.Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            return new DataLayer.ProductUnits().createProductUnit(productUnit);
        }

        /// <summary>
        /// The route id is passed to the data layer next to the body. Only the body is validated,
        /// and the two ids are not compared here.
        /// </summary>
        public string UpdateProductUnit(int id, ProductUnit productUnit)
        {
            ModelStateDictionary ms;
            if (!isProductUnitValid(productUnit, out ms))
            {
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                        HttpContext.Current.Request.Url.ToString(), ms, log4net.Core.Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            return new DataLayer.ProductUnits().updateProductUnit(productUnit, id);
        }

        public bool DeleteProductUnit(int id)
        {
            return new DataLayer.ProductUnits().deleteProductUnit(id);
        }

        /// <summary>
        /// At least one translation is required. An English ProductUnitName entry with a blank
        /// value fails. A unit with no English entry at all passes, for example [{ProductUnitName,
        /// "fr", ""}]. LanguageCode must match "en" exactly, so "EN" is not checked.
        /// </summary>
        private bool isProductUnitValid(ProductUnit productUnit, out ModelStateDictionary ms)
        {
            bool b = true;
            ms = new ModelStateDictionary();
            if (productUnit.Translations == null || productUnit.Translations.Count == 0)
                ms.AddModelError("productUnit.Translations", "Product unit translations are required.");
            else
            {
                if (productUnit.Translations.Count(x => x.PropertyName == "ProductUnitName" && x.LanguageCode == "en" && string.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                    ms.AddModelError("productUnit.Translations.ProductUnitName", "The ProductUnitName field is required for English language.");
            }

            // Valid only when no model error was recorded.
            if (ms.Count > 0) b = false;
            return b;
        }
    }
}
