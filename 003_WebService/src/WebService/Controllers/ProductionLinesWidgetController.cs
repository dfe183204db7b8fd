/*
 * Builds one paged page of production-line widget rows together with per-status counts for a
 * language route. Optional customer and status filters are parsed from the query string. Page size
 * and index come from the paging object that ApplyPaging returns for the "ProductionLinesWidget"
 * grid. The totals and the four status counts are read from the first row the data layer returns,
 * with null replaced by 0.
 */
namespace WebService.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Web;
    using System.Web.Http;
    using Models;

    /// <summary>
    /// To provide the details of production lines
    /// </summary>
    public class ProductionLinesWidgetController : BaseController<ProductionLineWidgetDetails>
    {
        #region Methods
        /// <summary>
        /// To get the production line details
        /// </summary>
        /// <returns>production line details</returns>
        public BasePagingClass<ProductionLineWidgetDetails> GetProductionLinesWidget()
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            int? customerId = null;
            int tempCustomer_ID;
            // A customerID that is missing or does not parse leaves the filter null rather than
            // rejecting the request.
            if (HttpContext.Current.Request.QueryString["customerID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out tempCustomer_ID))
            {
                customerId = tempCustomer_ID;
            }
            int? productionLineStatusID = null;
            int tempProductionLineStatus_ID;
            if (HttpContext.Current.Request.QueryString["productionLineStatusID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["productionLineStatusID"].ToString(), out tempProductionLineStatus_ID))
            {
                productionLineStatusID = tempProductionLineStatus_ID;
            }
            // This grid name is the key passed to ApplyPaging, and the PageSize and PageIndex of
            // the object it returns are forwarded to the data layer.
            string gridType = "ProductionLinesWidget";
            BasePagingClass<ProductionLineWidgetDetails> basePagingClass = ApplyPaging(gridType);

            List<ProductionLineWidgetDetails> productInformationDetails = new DataLayer.ProductionLinesOverview().getProductionLinesWidget(language_id, basePagingClass.PageSize,
                basePagingClass.PageIndex, customerId, productionLineStatusID);
            
            // With no rows, every count is set to 0 explicitly and the empty list is still
            // attached, so the client always gets a populated paging object.
            if (productInformationDetails.Count == 0)
            {
                basePagingClass.TotalItemsCount = 0;
                basePagingClass.TotalItemsCountAllStatuses = 0;
                basePagingClass.Status1Count = 0;
                basePagingClass.Status2Count = 0;
                basePagingClass.Status3Count = 0;
                basePagingClass.Status4Count = 0;
                basePagingClass.ItemsCollection = productInformationDetails;
            }
            else
            {
                // Only the first row's aggregate fields are read. For example, if row 0 has
                // TotalItemsCount 57 and Status2Count null, the response gets 57 and 0.
                basePagingClass.TotalItemsCount = productInformationDetails[0].TotalItemsCount.HasValue ? productInformationDetails[0].TotalItemsCount : 0;
                basePagingClass.TotalItemsCountAllStatuses = productInformationDetails[0].TotalItemsCountAllStatuses.HasValue ? productInformationDetails[0].TotalItemsCountAllStatuses : 0;
                basePagingClass.Status1Count = productInformationDetails[0].Status1Count.HasValue ? productInformationDetails[0].Status1Count : 0;
                basePagingClass.Status2Count = productInformationDetails[0].Status2Count.HasValue ? productInformationDetails[0].Status2Count : 0;
                basePagingClass.Status3Count = productInformationDetails[0].Status3Count.HasValue ? productInformationDetails[0].Status3Count : 0;
                basePagingClass.Status4Count = productInformationDetails[0].Status4Count.HasValue ? productInformationDetails[0].Status4Count : 0;
                // A lone row with no ProductID carries counts but no product, so it is removed
                // after its counts are copied, leaving an empty item list.
                if (productInformationDetails.Count == 1 && !(productInformationDetails[0].ProductID.HasValue))
                {
                    productInformationDetails.Remove(productInformationDetails[0]);
                }
                basePagingClass.ItemsCollection = productInformationDetails;
            }
            return basePagingClass;
        }
        #endregion Methods
    }
}
