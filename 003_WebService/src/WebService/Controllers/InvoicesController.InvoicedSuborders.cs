/*
 * Copies a dynamic order's suborders and order items into typed Suborder and OrderItem models.
 * Each item gets an image URL built from the FilesURL40 app setting, its supplier and its product,
 * and takes its suborder's delivery date. Distinct product IDs for items that meet a fixed
 * supplier and invoice-date condition are returned through an out list.
 */
using DataLayer;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using ExcelDataReader;
using System.Configuration;
using System.Web.Http;
using System.Net.Http.Headers;
using evohtmltopdf;
using Models;
using System.Web;
using Newtonsoft.Json;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Models.Order>
    {

        private List<Models.Suborder> GetOrderItems(dynamic order, DateTime? invoiceDate, out List<int> ProductIDs)
        {
            // This is assigned first so the out parameter is set even when the order is null or
            // has no suborders.
            ProductIDs = new List<int>();
            List<Models.Suborder> result = new List<Models.Suborder>();

            if (order != null && order.Suborders != null && order.Suborders.Count > 0)
            {
                foreach (var suborder in order.Suborders)
                {
                    Models.Suborder s = new Models.Suborder();

                    s.SuborderID = (int)suborder.SuborderID;
                    s.SuborderNumber = Convert.ToString(suborder.SuborderNumber);
                    // A suborder with no items is still added to the result, but it gets no new
                    // item list.
                    if (suborder.OrderItems.Count > 0)
                    {
                        s.OrderItems = new List<Models.OrderItem>();
                        foreach (var orderItem in suborder.OrderItems)
                        {
                            OrderItem i = new OrderItem();

                            i.OrderItemID = (int)orderItem.OrderItemID;
                            i.ProductIdManual = Convert.ToString(orderItem.ProductIdManual);
                            i.ProductName = Convert.ToString(orderItem.ProductName);
                            i.ProductImageName = Convert.ToString(orderItem.ProductImageName);
                            // Spaces in the manual product ID become %20. For example, "AB 12"
                            // from supplier 7 gives ".../ProductImages/7/AB%2012/img.jpg".
                            string parts = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + Convert.ToString(orderItem.SupplierID) + "/" + i.ProductIdManual.Replace(" ", "%20") + "/" + i.ProductImageName;
                            i.ProductImageURL = parts;
                            i.OrderItemIdManual = Convert.ToString(orderItem.OrderItemIdManual);
                            i.DeliveryDate = (DateTime?)suborder.DeliveryDate;
                            i.DispatchedQuantity = (int)orderItem.OrderedQuantity;
                            // Converting to a string first lets int.Parse handle a numeric or text
                            // dynamic value. A non-numeric value throws.
                            i.ProductID = int.Parse(Convert.ToString(orderItem.ProductID));
                            i.SupplierID = int.Parse(Convert.ToString(orderItem.SupplierID));
                            s.OrderItems.Add(i);

                            // An ID is collected only when an invoice date is supplied, that date
                            // is before the hard-coded cutoff, and the supplier is 1 or 52.
                            if (invoiceDate.HasValue &&
                                (i.SupplierID == 1 || i.SupplierID == 52) && invoiceDate < new DateTime(2021, 1, 29))
                            {
                                // This check keeps each ID once, in the order it first appears.
                                if (!ProductIDs.Contains(i.ProductID.Value))
                                    ProductIDs.Add(i.ProductID.Value);
                            }
                        }
                    }
                    result.Add(s);
                }
            }
            return result;
        }
    }
}
