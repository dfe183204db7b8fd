/*
 * Serves customer fee lists and accepts new customer fees. Both read actions take the optional
 * history and date query parameters and pass them, with the customer ids, to
 * DataLayer.CustomerFees. CreateCustomerFee first runs isCustomerFeeValid, which collects errors
 * about the CustomerFeeRates list. If any error is found, the request is logged at Warn level and
 * answered with 400 Bad Request, so only a valid fee reaches the data layer.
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
	public class CustomerFeeController : ApiController
	{
		/// <summary>
		/// Reads fees for one customer and passes the child customer id as null, unlike the routed
		/// overload below, which supplies both ids.
		/// </summary>
		public List<CustomerFee> GetCustomerFee(int id)
		{
			// history is true only when the parameter is present and its lowercased value equals
			// "true"; a missing parameter or any other value gives false.
			bool historyTable = (HttpContext.Current.Request.QueryString["history"] != null
								 && HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true");

			DateTime? date = null;
			if (HttpContext.Current.Request.QueryString["date"] != null)
			{
				DateTime d;
				// A date that does not parse is dropped silently, so the lookup runs exactly as if
				// no date parameter had been sent.
				if (DateTime.TryParse(HttpContext.Current.Request.QueryString["date"].ToString(), out d))
				{
					date = d;
				}
			}

			List<CustomerFee> feeCollection = new DataLayer.CustomerFees().getCustomerFee(id, null, date, historyTable);
			if(feeCollection.Count == 0)
			{
				List<CustomerFee> emptyCustomerFees = new List<CustomerFee> { };
				return emptyCustomerFees;
			}
			else
			{
				return feeCollection;
			}
		}

		[HttpGet]
		[Route("api/{language_id}/customerfee/{customer_id}/{childcustomer_id}")]
		public List<CustomerFee> GetCustomerFee(int customer_id, int childcustomer_id)
		{
			bool historyTable = (HttpContext.Current.Request.QueryString["history"] != null
								 && HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true");

			DateTime? date = null;
			if (HttpContext.Current.Request.QueryString["date"] != null)
			{
				DateTime d;
				if (DateTime.TryParse(HttpContext.Current.Request.QueryString["date"].ToString(), out d))
				{
					date = d;
				}
			}

			List<CustomerFee> feeCollection = new DataLayer.CustomerFees().getCustomerFee(customer_id, childcustomer_id, date, historyTable);
			if (feeCollection.Count == 0)
			{
				List<CustomerFee> emptyCustomerFees = new List<CustomerFee> { };
				return emptyCustomerFees;
			}
			else
			{
				return feeCollection;
			}
		}

		/// <summary>
		/// Returns what createCustomerFee reports; invalid input ends the request in the throw,
		/// with the error dictionary as the 400 response body.
		/// </summary>
		public bool CreateCustomerFee(CustomerFee customerFee)
		{
			System.Web.Http.ModelBinding.ModelStateDictionary ms;
			if (!isCustomerFeeValid(customerFee, out ms))
			{
				CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod,
				HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms, log4net.Core.Level.Warn);
				throw new HttpResponseException(Request.CreateErrorResponse(System.Net.HttpStatusCode.BadRequest, ms));
			}

			return new DataLayer.CustomerFees().createCustomerFee(customerFee);
		}

		private bool isCustomerFeeValid(CustomerFee customerFee, out System.Web.Http.ModelBinding.ModelStateDictionary ms)
		{
			bool ret = true;
			ms = new System.Web.Http.ModelBinding.ModelStateDictionary();
			// A null or empty list adds the only error, so the checks below never run on it and
			// Min is never called on an empty sequence.
			if (customerFee.CustomerFeeRates == null || customerFee.CustomerFeeRates.Count == 0)
				ms.AddModelError("customerFee.CustomerFeeRates", "Customer fee rates are required.");
			else
			{
				#region Check double ProductPricePosition
				// This pairwise scan stops at the first repeated ProductPricePosition, so it adds
				// at most one duplicate error however many repeats there are.
				for (int i = 0; i < customerFee.CustomerFeeRates.Count; i++)
				{
					bool breakTheLoop = false;
					for (int j = i + 1; j < customerFee.CustomerFeeRates.Count; j++)
					{
						if (customerFee.CustomerFeeRates[j].ProductPricePosition == customerFee.CustomerFeeRates[i].ProductPricePosition)
						{
							ms.AddModelError("customerFee.CustomerFeeRates", "Double rates for the same ProductPricePosition found in customer fee rates list.");
							breakTheLoop = true;
							break;
						}
					}
					if (breakTheLoop)
						break;
				}
				#endregion

				#region Check if the List does not start with Product Price Position 1 or has gaps
				// Sorting lets the start check and the gap check look only at neighbours. For
				// example, positions 2,3 fail the start check and 1,3 fail the gap check.
				// Positions 1,2,2,3 fail both the duplicate check and the gap check, because 2 is
				// not 2 - 1.
				var sortedCollection = customerFee.CustomerFeeRates.OrderBy(x => x.ProductPricePosition).ToList();
				if (sortedCollection.Min(x => x.ProductPricePosition) != 1)
				{
					ms.AddModelError("customerFee.CustomerFeeRates", "Customer fee rates must start with ProductPricePosition = 1.");
				}
				if (sortedCollection.Count > 1)
				{
					for (int i = 0; i < sortedCollection.Count - 1; i++)
					{
						if (sortedCollection[i].ProductPricePosition != sortedCollection[i + 1].ProductPricePosition - 1)
						{
							ms.AddModelError("customerFee.CustomerFeeRates", "There cannot be gaps for ProductPricePosition in customer fee rates list.");
							break;
						}
					}
				}
				#endregion
			}

			// Every error uses the same key, so any error makes the count non-zero and the fee
			// invalid.
			if (ms.Count > 0)
				ret = false;

			return ret;
		}
	}
}
