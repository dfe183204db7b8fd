/*
 * Serves order designs over Web API for paged listing, fetching one by id, creating and deleting,
 * and each action does its work through a new OrderDesigns data-layer object. The list action
 * reads optional userID and customerID query-string filters and takes page size and index from
 * ApplyPaging. It then fills that same paging object with the rows and the total count.
 */
using DataLayer;
using Models;
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using WebService.Utils;

namespace WebService.Controllers
{
    public class OrderDesignsController : BaseController<OrderDesign>
    {
   
        public BasePagingClass<OrderDesign> GetOrderDesigns()
        {
         
            // A missing or non-integer userID stays null so no user filter is sent, while
            // customerID falls back to 0 instead.
            int? id = null;
            if (HttpContext.Current.Request.QueryString["userID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out int value))
            {
                id = value;
            }
            int customerId = 0;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int value1))
            {
                customerId = value1;
            }

            var paging = ApplyPaging("OrderDesigns");
            var orderDesigns = new OrderDesigns().getOrderDesigns(paging.PageSize, paging.PageIndex, id, customerId);

            // With no rows, the total is set to 0 directly, because reading orderDesigns[0] on an
            // empty list would throw.
            if (orderDesigns.Count == 0)
            {
                paging.TotalItemsCount = 0;
                paging.ItemsCollection = orderDesigns;

                return paging;
            }

            // Every row carries the overall match count, so the first row supplies the total and a
            // null count becomes 0.
            paging.TotalItemsCount = orderDesigns[0].TotalItemsCount ?? 0;
            paging.ItemsCollection = orderDesigns;
            return paging;
        }
        public OrderDesign GetOrderDesign(int id)
        {
            var OrderDesign = new OrderDesigns().getOrderDesign(id);
            if (OrderDesign == null)
            {
                throw new Exception("Order Design doesn't Exist.");
            }
            return OrderDesign;
        }
        public int? PostOrderDesign(OrderDesign o)
        {
            var id = new OrderDesigns().createOrderDesign(o);
            // A null id from the data layer is turned into a 400 Bad Request response instead of
            // returning null to the client.
            if (!id.HasValue)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(System.Net.HttpStatusCode.BadRequest, "OrderDesign not sent."));
            }
            return id;
        }
        public bool DeleteOrderDesign(int id)
        {
            return new OrderDesigns().deleteOrderDesign(id);
        }
    }
}
