/*
 * Returns one page of change-history records matching the posted filter object, with page index
 * and size taken from the base controller's ApplyPaging.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Models;
using WebService.Utils;

namespace WebService.Controllers
{
    public class ObjectChangeHistoryController : BaseController<ObjectChangeHistory>
    {
        [System.Web.Http.HttpPost]
        public BasePagingClass<ObjectChangeHistory> ObjectChangeHistory(ObjectChangeHistory och)
        {
            BasePagingClass<ObjectChangeHistory> OrderData = ApplyPaging("ObjectChangeHistory");
            // The data layer takes page size before page index, the reverse of the order used by
            // the footer link query.
            List<ObjectChangeHistory> hists = new DataLayer.ObjectChangeHistory().getObjectChangeHistory(och, OrderData.PageSize, OrderData.PageIndex);

            if (hists.Count == 0)
            {
                OrderData.TotalItemsCount = 0;
                OrderData.ItemsCollection = hists;
            }
            else
            {
                // The total is read from the first row, with null counted as 0, and an empty list
                // gives a total of 0.
                OrderData.TotalItemsCount = hists[0].TotalItemsCount == null ? 0 : (int)hists[0].TotalItemsCount;
                OrderData.ItemsCollection = hists;
            }

            return OrderData;
        }

    }
}
