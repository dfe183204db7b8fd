/*
 * Serves supplier profit lists and accepts new supplier profits. The read action takes the
 * supplier id from the route, plus optional customerID, date and history query filters, and hands
 * them to DataLayer.SupplierProfits. Creation runs isSupplierProfitValid first and answers 400 Bad
 * Request, after a Warn log entry, when the profit rates break any rule.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
	public class SupplierProfitController : ApiController
	{
		public List<SupplierProfit> GetSupplierProfit(int id)
		{
			// history counts as true only for the text "true" in any case; anything else, or no
			// parameter, means false.
			bool historyTable = (HttpContext.Current.Request.QueryString["history"] != null
								 && HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true");

			int? customerID = null;
			// A customerID that is not an integer is passed as null, just as if it were absent.
			if (HttpContext.Current.Request.QueryString["customerID"] != null)
			{
				int tempInt;
				bool success = int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out tempInt);
				if (success)
				{
					customerID = tempInt;
				}
			}

			DateTime? date = null;
			if (HttpContext.Current.Request.QueryString["date"] != null)
			{
				DateTime d;
				// An unparseable date is passed as null instead of raising an error.
				bool success = DateTime.TryParse(HttpContext.Current.Request.QueryString["date"].ToString(), out d);
				if (success)
				{
					date = d;
				}
			}

			List<SupplierProfit> supplierProfitCollection = new DataLayer.SupplierProfits().getSupplierProfit(id, customerID, date, historyTable);
			if (supplierProfitCollection.Count == 0)
			{
				List<SupplierProfit> emptyCollection = new List<SupplierProfit> { };
				return emptyCollection;
			}
			else
			{
				return supplierProfitCollection;
			}
		}

		/// <summary>
		/// Invalid input stops at the throw. A valid profit returns the data layer's own success
		/// flag.
		/// </summary>
		public bool CreateSupplierProfit(SupplierProfit supplierProfit)
		{
			System.Web.Http.ModelBinding.ModelStateDictionary ms;
			if (!isSupplierProfitValid(supplierProfit, out ms))
			{
				CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod,
				HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms, log4net.Core.Level.Warn);
				throw new HttpResponseException(Request.CreateErrorResponse(System.Net.HttpStatusCode.BadRequest, ms));
			}

			return new DataLayer.SupplierProfits().createSupplierProfit(supplierProfit);
		}

		private bool isSupplierProfitValid(SupplierProfit supplierProfit, out System.Web.Http.ModelBinding.ModelStateDictionary ms)
		{
			bool ret = true;
			ms = new System.Web.Http.ModelBinding.ModelStateDictionary();
			// A null or empty rate list gives just this error and skips the remaining checks, so
			// Min below always sees at least one item.
			if (supplierProfit.SupplierProfitRates == null || supplierProfit.SupplierProfitRates.Count == 0)
				ms.AddModelError("supplierProfit.SupplierProfitRates", "Supplier profit rates are required.");
			else
			{
				#region Check double ProductPricePosition
				// The search stops at the first pair with the same ProductPricePosition, so only
				// one duplicate error is ever recorded.
				for (int i = 0; i < supplierProfit.SupplierProfitRates.Count; i++)
				{
					bool breakTheLoop = false;
					for (int j = i + 1; j < supplierProfit.SupplierProfitRates.Count; j++)
					{
						if (supplierProfit.SupplierProfitRates[j].ProductPricePosition == supplierProfit.SupplierProfitRates[i].ProductPricePosition)
						{
							ms.AddModelError("supplierProfit.SupplierProfitRates", "Double rates for the same ProductPricePosition found in supplier profit rates list.");
							breakTheLoop = true;
							break;
						}
					}
					if (breakTheLoop)
						break;
				}
				#endregion

				#region Check if the List does not start with Product Price Position 1 or has gaps
				// Positions must run 1,2,3 and so on with no gaps. For example, 1,3 adds the gap
				// error, 2 alone adds the start error, and 1,1 adds both a duplicate error and a
				// gap error.
				var sortedCollection = supplierProfit.SupplierProfitRates.OrderBy(x => x.ProductPricePosition).ToList();
				if (sortedCollection.Min(x => x.ProductPricePosition) != 1)
				{
					ms.AddModelError("supplierProfit.SupplierProfitRates", "Supplier profit rates must start with ProductPricePosition = 1.");
				}
				if (sortedCollection.Count > 1)
				{
					for (int i = 0; i < sortedCollection.Count - 1; i++)
					{
						if (sortedCollection[i].ProductPricePosition != sortedCollection[i + 1].ProductPricePosition - 1)
						{
							ms.AddModelError("supplierProfit.SupplierProfitRates", "There cannot be gaps for ProductPricePosition in supplier profit rates list.");
							break;
						}
					}
				}
				#endregion
			}

			// Because every error uses the same key, any recorded error makes the count positive.
			if (ms.Count > 0)
				ret = false;

			return ret;
		}
	}
}
