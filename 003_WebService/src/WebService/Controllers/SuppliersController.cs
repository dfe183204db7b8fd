/*
 * Serves supplier lists, single suppliers and supplier-to-customer links over ASP.NET Web API, and
 * inherits ApplyPaging from BaseController<Supplier>. Paged list actions read their filters
 * straight from HttpContext.Current's query string, build a paging object through ApplyPaging and
 * call one DataLayer.Suppliers method. They then copy the total row count from the first returned
 * item onto that paging object. Write actions pass the bound body and route id to
 * DataLayer.Suppliers unchanged and return its result. Every action creates its own
 * DataLayer.Suppliers instance, so no state is shared between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Models;
using WebService.Utils;

namespace WebService.Controllers
{
    public class SuppliersController : BaseController<Supplier>
    {
        // GET api/suppliers
        public BasePagingClass<Supplier> GetSuppliers()
        {
            // Both paging values stay null when either pageSize or pageIndex is in the query. Only
            // when both keys are absent does the action hand ApplyPaging pageSize 1 and pageIndex
            // 1000.
            int? pageSize = null, pageIndex = null;

            //we should set default paging values if it is a complete search not paginated search....
            if (HttpContext.Current.Request.QueryString["pageSize"] == null &&
                HttpContext.Current.Request.QueryString["pageIndex"] == null)
            {
                pageSize = 1;
                pageIndex = 1000;
            }


            // The PageSize and PageIndex of this result, not the locals above, are what reach the
            // data layer.
            var basePaging = ApplyPaging("Suppliers", pageSize, pageIndex);

            string supplierNameSearch = null;
            if (HttpContext.Current.Request.QueryString["name"] != null)
            {
                supplierNameSearch = HttpContext.Current.Request.QueryString["name"].ToString();
            }

            // customerID is kept only if it parses as an int, so '?customerID=12' gives 12 and
            // '?customerID=x' leaves it null.
            int? customerId = null;
            {
                int customerIdTemp;
                if (HttpContext.Current.Request.QueryString["customerID"] != null &&
                    int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out customerIdTemp))
                {
                    customerId = customerIdTemp;
                }
            }

            // Each flag is true only for the text 'true' in any letter case: '?forSizes=TRUE'
            // gives true, while '1', 'yes' or a missing key give false.
            bool returnOnlyCustomerSupplier =
                HttpContext.Current.Request.QueryString["returnOnlyCustomerSupplier"] != null &&
                HttpContext.Current.Request.QueryString["returnOnlyCustomerSupplier"].ToString().ToLower() == "true";

            //if this parameter is there in URL, it means we need to get all the suppliers to display in Color page, so add this parameter in stored proc
            bool forColors = HttpContext.Current.Request.QueryString["forColors"] != null &&
                             HttpContext.Current.Request.QueryString["forColors"].ToString().ToLower() == "true";

            bool forSizes = HttpContext.Current.Request.QueryString["forSizes"] != null &&
                             HttpContext.Current.Request.QueryString["forSizes"].ToString().ToLower() == "true";


            //if this parameter is there in URL, it means we need to get all the suppliers to display in Logo Position page, so add this parameter in stored proc
            bool forLogoPositions = HttpContext.Current.Request.QueryString["forLogoPositions"] != null &&
                                    HttpContext.Current.Request.QueryString["forLogoPositions"].ToString()
                                        .ToLower() == "true";

            //if this parameter is there in URL, it means we need to get all the logo areas, so add this parameter in stored proc
            bool forLogoAreas = HttpContext.Current.Request.QueryString["forLogoAreas"] != null &&
                                HttpContext.Current.Request.QueryString["forLogoAreas"].ToString().ToLower() == "true";

            // add this to get suppliers by create by customer id 
            int? createdByCustomerID = QueryStringHelper.GetInt(HttpContext.Current, "createdByCustomerID");

            // QueryStringHelper supplies these nullable values, so its handling of missing or
            // malformed input decides whether null is passed on.
            int? loggedInCustomerID = QueryStringHelper.GetInt(HttpContext.Current, "LoggedInCustomerID");

            bool? includeInterfacedSuppliers =
                QueryStringHelper.GetBool(HttpContext.Current, "IncludeInterfacedSupplier");

            bool? includeNotMappedSuppliers = QueryStringHelper.GetBool(HttpContext.Current, "IncludeNotMappedSuppliers");
            // The thirteen arguments are positional, so their order must match getSuppliers
            // exactly whenever a filter is added or removed.
            var suppliers = new DataLayer.Suppliers().getSuppliers(basePaging.PageSize, basePaging.PageIndex,
                supplierNameSearch, customerId, returnOnlyCustomerSupplier, forColors, forSizes, forLogoPositions,
                forLogoAreas, createdByCustomerID, loggedInCustomerID, includeInterfacedSuppliers ,includeNotMappedSuppliers);
            // With no rows there is no first item to read a total from, so the total is set to
            // zero here, before any indexing.
            if (suppliers.Count == 0)
            {
                basePaging.TotalItemsCount = 0;
                basePaging.ItemsCollection = suppliers;
                return basePaging;
            }

            // The total is read from the first row only, and a null total becomes 0. For example,
            // a page of 20 rows whose first row reports 57 gives TotalItemsCount 57.
            basePaging.TotalItemsCount = suppliers[0].TotalItemsCount ?? 0;
            // The Select clears the per-row total so the count is reported once, on the wrapper.
            // Its ToList result is discarded; it is called only to make the deferred Select run.
            suppliers.Select(s =>
            {
                s.TotalItemsCount = null;
                return s;
            }).ToList();
            basePaging.ItemsCollection = suppliers;
            return basePaging;
        }

        /// <summary>
        /// Gets list of suppliers and also has flage for suppliers for Edit or suppliers without Edit
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/{language_id}/supplierswithedit")]
        public BasePagingClass<Supplier> GetSuppliersWithEdit()
        {
            // Same paging defaults as GetSuppliers: 1 and 1000 are used only when neither paging
            // key is present.
            int? pageSize = null, pageIndex = null;

            //we should set default paging values if it is a complete search not paginated search....
            if (HttpContext.Current.Request.QueryString["pageSize"] == null &&
                HttpContext.Current.Request.QueryString["pageIndex"] == null)
            {
                pageSize = 1;
                pageIndex = 1000;
            }


            var basePaging = ApplyPaging("Suppliers", pageSize, pageIndex);

            string supplierNameSearch = null;
            if (HttpContext.Current.Request.QueryString["name"] != null)
            {
                supplierNameSearch = HttpContext.Current.Request.QueryString["name"].ToString();
            }

            int? customerId = null;
            {
                int customerIdTemp;
                if (HttpContext.Current.Request.QueryString["customerID"] != null &&
                    int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out customerIdTemp))
                {
                    customerId = customerIdTemp;
                }
            }

            int? loggedInCustomerID = QueryStringHelper.GetInt(HttpContext.Current, "LoggedInCustomerID");

            bool? includeChildCustomers = QueryStringHelper.GetBool(HttpContext.Current, "IncludeChildCustomers");

            // Only the name, customer and logged-in customer filters plus IncludeChildCustomers
            // are passed here; the colour, size, logo and interfaced-supplier flags of
            // GetSuppliers do not apply.
            var suppliers = new DataLayer.Suppliers().GetSuppliersWithEdit(basePaging.PageSize, basePaging.PageIndex,
                supplierNameSearch, customerId, loggedInCustomerID , includeChildCustomers);
            if (suppliers.Count == 0)
            {
                basePaging.TotalItemsCount = 0;
                basePaging.ItemsCollection = suppliers;
                return basePaging;
            }

            // The total is taken from the first row and then cleared on every row, in the same
            // steps as GetSuppliers.
            basePaging.TotalItemsCount = suppliers[0].TotalItemsCount ?? 0;
            suppliers.Select(s =>
            {
                s.TotalItemsCount = null;
                return s;
            }).ToList();
            basePaging.ItemsCollection = suppliers;
            return basePaging;
        }

        // GET api/supplier/5
        public Supplier GetSupplier(int id)
        {
            var supplier = new DataLayer.Suppliers().getSupplier(id);
            // A missing supplier becomes a 404 response with the message below, and no log entry
            // is written first.
            if (supplier == null)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound,
                    "Supplier not found."));
            }

            return supplier;
        }

        /// <summary>
        /// Gets list of suppliers with Product Categories
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/{language_id}/supplierswithcategories")]
        public BasePagingClass<Supplier> GetSuppliersWithCategories()
        {
            // When neither paging key is given, this action passes 100 rather than 1000 as the
            // second default.
            int? pageSize = null, pageIndex = null;

            if (HttpContext.Current.Request.QueryString["pageSize"] == null &&
                HttpContext.Current.Request.QueryString["pageIndex"] == null)
            {
                pageSize = 1;
                pageIndex = 100;
            }

            var basePaging = ApplyPaging("Suppliers", pageSize, pageIndex);
            var supplierCategories = new DataLayer.Suppliers().getSuppliersWithCategories(basePaging.PageSize, basePaging.PageIndex);
            if (supplierCategories.Count == 0)
            {
                basePaging.TotalItemsCount = 0;
                basePaging.ItemsCollection = supplierCategories;
                return basePaging;
            }

            // Here the per-row TotalItemsCount is not cleared, so it also appears on each item in
            // the returned collection.
            basePaging.TotalItemsCount = supplierCategories[0].TotalItemsCount ?? 0;
            basePaging.ItemsCollection = supplierCategories;
            return basePaging;
        }

        [HttpPut]
        [Route("api/{language_id}/suppliers/updatequalitylevel/{supplier_id}")]
        public bool UpdateSupplierQualityLevel(int supplier_id, SupplierQualityLevel qualityLevel)
        {
            // The customer id comes from the 'customerID' query key and stays null when the key is
            // absent or its value is not an int.
            int? loggedInCustomerID = null;
            {
                if (HttpContext.Current.Request.QueryString["customerID"] != null &&
                    int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(),
                        out int loggedInCustomerIDTemp))
                {
                    loggedInCustomerID = loggedInCustomerIDTemp;
                }
            }
            return new DataLayer.Suppliers().updateSupplierQualityLevel(supplier_id, qualityLevel, loggedInCustomerID);
        }
        // POST api/supplier
        public int? CreateSupplier(Supplier supplier)
        {
            return new DataLayer.Suppliers().createSupplier(supplier);
        }

        // PUT api/supplier/5
        public bool UpdateSupplier(int id, Supplier supplier)
        {
            // The data layer takes the supplier first and the route id second, the reverse of this
            // action's parameters.
            return new DataLayer.Suppliers().updateSupplier(supplier, id);
        }

        /// <summary>
        /// Creates Supplier and Supplier related entries like Vat, Freight etc with supplier action
        /// </summary>
        /// <param name="supplier"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/suppliers/CreateSupplierWithAction")]
        public int? CreateSupplierWithAction(Supplier supplier)
        {
            return new DataLayer.Suppliers().CreateSupplierWithAction(supplier);
        }

        /// <summary>
        /// Updates Supplier and Supplier related entries like Vat, Freight etc with Supplier Action
        /// </summary>
        /// <param name="supplier_id"></param>
        /// <param name="supplier"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/suppliers/UpdateSupplierWithAction/{supplier_id}")]
        public bool UpdateSupplierWithAction(int supplier_id, Supplier supplier)
        {
            // As with UpdateSupplier, the body comes first and the route id second in the
            // data-layer call.
            return new DataLayer.Suppliers().UpdateSupplierWithAction(supplier, supplier_id);
        }

        // DELETE api/supplier/5
        public bool DeleteSupplier(int id)
        {
            return new DataLayer.Suppliers().deleteSupplier(id);
        }

        // Get api/suppliers/customerSupplier 
        [HttpGet]
        //@RouteName - Route name must not be use in API Method Name
        [Route("api/{language_id}/suppliers/CustomerSupplier")]
        public List<CustomerSupplier> GetCustomerSupplier()
        {
              // customerID and LoggedInCustomerID are optional, and isOrderbyname is true only for
              // 'true' in any letter case.
              int? customerID = QueryStringHelper.GetInt(HttpContext.Current, "customerID");

            bool isOrderbyname = HttpContext.Current.Request.QueryString["isOrderbyname"] != null &&
                               HttpContext.Current.Request.QueryString["isOrderbyname"].ToString()
                                   .ToLower() == "true";

            int? LoggedInCustomerID = QueryStringHelper.GetInt(HttpContext.Current, "LoggedInCustomerID");

            List<CustomerSupplier> GetCustomerSupplier = new DataLayer.Suppliers().getCustomerSuppliers(customerID, isOrderbyname, LoggedInCustomerID);

            // A null from the data layer is replaced by an empty list, so the response is always a
            // JSON array.
            if (GetCustomerSupplier == null)
            {
                return new List<CustomerSupplier>();
            }
            return GetCustomerSupplier;
        }

        // Create api/suppliers/CustomerSupplier
        [HttpPost]
        [Route("api/{language_id}/suppliers/CustomerSupplier")]
        //@RouteName - Route name must not be use in API Method Name
        public string CreateCustomerSupplier(CustomerSupplier cs)
        {
            // anySelected is true when at least one SupplierIDs entry has the value 'insert' or
            // 'delete' in any letter case. Otherwise the data layer is never called and a
            // no-change message is returned.
            string strReturnMessage = "";

            // check for which values are selected
            bool anySelected = cs.SupplierIDs.ToList().Exists(o => o.Value.ToLower() == "insert" || o.Value.ToLower() == "delete" );
            string returnMessage;

            if (!anySelected)
            {
                return strReturnMessage = "No Changes Detected";
            }
            else
            {

                int retval = 0;
                var modelState = new ModelStateDictionary();


                // The data layer reports the outcome as an int code and fills returnMessage
                // through the out parameter.
                retval = new DataLayer.Suppliers().createCustomerSupplier(cs, out returnMessage);


                // Code 0 means failure: the data layer's message, or a default when that message
                // is empty, goes back as a 400 under the 'CustomerSupplier' model-state key.
                if (retval == 0)
                {
                    modelState.AddModelError("CustomerSupplier",
                        returnMessage.Length > 0 ? returnMessage : "Supplier(s) Remove or Insert failed");
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
                }

                else
                {
                    // Code 1 maps to removed, 2 to removed and inserted, and 3 to inserted. Any
                    // other nonzero code returns strReturnMessage unchanged from its initial
                    // value.
                    if (retval == 1)
                    {
                        strReturnMessage = "Supplier(s) Removed Successfully";
                    }

                    else if (retval == 2)
                    {
                        strReturnMessage = "Supplier(s) Removed And Inserted Successfully";
                    }
                    else if (retval == 3)
                    {
                        strReturnMessage = "Supplier(s)  Inserted Successfully";
                    }

                    return strReturnMessage;
                }

            }
        }

        // POST api/suppliers/CheckSupplierName
        [HttpPost]
        [Route("api/{language_id}/suppliers/CheckSupplierName")]
        public bool CheckSupplierName(string SupplierName)
        {
            // SupplierName is a simple type with no [FromBody], so Web API binds it from the query
            // string rather than from the POST body.
            return new DataLayer.Suppliers().CheckSupplierName(SupplierName);
        }

        /// <summary>
        /// Get Supplierwise Product List Search using POST Keyword... 
        /// </summary>
        /// <param name="supplierProduct">Supplier Contains Language_id,KeyWord </param>
        /// <returns>Returning List of Products based on supplier Product search.... </returns>
        [HttpPost]
        [Route("api/{language_id}/suppliers/GetSupplierProductCount")]
        //@RouteName - Route name must not be use in API Method Name
        public List<SupplierWithProductCount> GetSupplierProductCount(SupplierProductCount supplierProduct)
        {
            List<SupplierWithProductCount> products = new List<SupplierWithProductCount>();
            // The data layer's list is returned as is, with no null or empty check.
            products = new DataLayer.Suppliers().GetSupplierProductCount(supplierProduct);
            return products;
        }

    }
}
