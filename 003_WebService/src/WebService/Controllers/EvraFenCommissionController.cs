/*
 * Serves EvraFen commission lists and accepts new commissions. The read action builds optional id,
 * date and history filters from the query string for DataLayer.EvraFenCommissions.
 * CreateEvraFenCommission lets a commission through only when isEvraFenCommissionValid finds no
 * problem in its rate list. Otherwise it logs the errors at Warn level and ends the request with
 * 400 Bad Request.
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
	public class EvraFenCommissionController : ApiController
	{
		public List<EvraFenCommission> GetEvraFenCommission()
		{
			// history is true only when the parameter is present and its lowercased value equals
			// "true".
			bool historyTable = (HttpContext.Current.Request.QueryString["history"] != null
								 && HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true");

			int? evraFenID = null;
			// The id filter is read from the customerID query key. A value that is not an integer
			// is left as null, the same as an absent key.
			if (HttpContext.Current.Request.QueryString["customerID"] != null)
			{
				int tempInt;
				bool success = int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out tempInt);
				if (success)
				{
					evraFenID = tempInt;
				}
			}

			DateTime? date = null;
			if (HttpContext.Current.Request.QueryString["date"] != null)
			{
				DateTime d;
				// An unparseable date is ignored rather than rejected.
				bool success = DateTime.TryParse(HttpContext.Current.Request.QueryString["date"].ToString(), out d);
				if (success)
				{
					date = d;
				}
			}

			List<EvraFenCommission> evraFenCommissionCollection = new DataLayer.EvraFenCommissions().getEvraFenCommission(evraFenID, date, historyTable);
			if (evraFenCommissionCollection.Count == 0)
			{
				List<EvraFenCommission> emptyCollection = new List<EvraFenCommission> { };
				return emptyCollection;
			}
			else
			{
				return evraFenCommissionCollection;
			}
		}

		/// <summary>
		/// The validation errors are both logged and returned in the 400 body. The data layer is
		/// called only when no error was recorded.
		/// </summary>
		public bool CreateEvraFenCommission(EvraFenCommission evraFenCommission)
		{
			System.Web.Http.ModelBinding.ModelStateDictionary ms;
			if (!isEvraFenCommissionValid(evraFenCommission, out ms))
			{
				CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod,
				HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms, log4net.Core.Level.Warn);
				throw new HttpResponseException(Request.CreateErrorResponse(System.Net.HttpStatusCode.BadRequest, ms));
			}

			return new DataLayer.EvraFenCommissions().createEvraFenCommission(evraFenCommission);
		}

		private bool isEvraFenCommissionValid(EvraFenCommission evraFenCommission, out System.Web.Http.ModelBinding.ModelStateDictionary ms)
		{
			bool ret = true;
			ms = new System.Web.Http.ModelBinding.ModelStateDictionary();
			// A missing or empty rate list is the single error reported. The duplicate, start and
			// gap checks run only on a non-empty list.
			if (evraFenCommission.EvraFenCommissionRates == null || evraFenCommission.EvraFenCommissionRates.Count == 0)
				ms.AddModelError("evraFenCommission.EvraFenCommissionRates", "EvraFen commission rates are required.");
			else
			{
				#region Check double ProductPricePosition
				// Only the first duplicate position found is reported, because both loops are left
				// as soon as one match is hit.
				for (int i = 0; i < evraFenCommission.EvraFenCommissionRates.Count; i++)
				{
					bool breakTheLoop = false;
					for (int j = i + 1; j < evraFenCommission.EvraFenCommissionRates.Count; j++)
					{
						if (evraFenCommission.EvraFenCommissionRates[j].ProductPricePosition == evraFenCommission.EvraFenCommissionRates[i].ProductPricePosition)
						{
							ms.AddModelError("evraFenCommission.EvraFenCommissionRates", "Double rates for the same ProductPricePosition found in EvraFen commission rates list.");
							breakTheLoop = true;
							break;
						}
					}
					if (breakTheLoop)
						break;
				}
				#endregion

				#region Check if the List does not start with Product Price Position 1 or has gaps
				// On the sorted positions, the smallest must be 1 and each next one exactly one
				// higher. For example, 1,2,4 adds a gap error at 2→4, and 0,1 adds a start error.
				var sortedCollection = evraFenCommission.EvraFenCommissionRates.OrderBy(x => x.ProductPricePosition).ToList();
				if (sortedCollection.Min(x => x.ProductPricePosition) != 1)
				{
					ms.AddModelError("evraFenCommission.EvraFenCommissionRates", "EvraFen commission rates must start with ProductPricePosition = 1.");
				}
				if (sortedCollection.Count > 1)
				{
					for (int i = 0; i < sortedCollection.Count - 1; i++)
					{
						if (sortedCollection[i].ProductPricePosition != sortedCollection[i + 1].ProductPricePosition - 1)
						{
							ms.AddModelError("evraFenCommission.EvraFenCommissionRates", "There cannot be gaps for ProductPricePosition in EvraFen commission rates list.");
							break;
						}
					}
				}
				#endregion
			}

			// All errors share one key, so a single error is enough to make the commission
			// invalid.
			if (ms.Count > 0)
				ret = false;

			return ret;
		}
	}
}
