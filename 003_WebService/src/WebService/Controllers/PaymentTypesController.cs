/*
 * Lists payment types in the language named by the language_id route value.
 * GetAvailablePaymentTypes narrows the list by a user id or customer id taken from the query
 * string and refuses the request when neither is usable.
 */
using Models;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
	public class PaymentTypesController : ApiController
	{
		public List<PaymentType> GetPaymentTypes()
		{
			// The "as string" cast yields null when the route value is missing or is not a string,
			// and that null is what the data layer receives.
			string languageID = this.RequestContext.RouteData.Values["language_id"] as string;
			List<PaymentType> paymentTypes = new DataLayer.PaymentTypes().getPaymentTypes(languageID);

			if (paymentTypes.Count == 0)
			{
				List<PaymentType> emptyPaymentTypes = new List<PaymentType> { };
				return emptyPaymentTypes;
			}
			else
			{
				return paymentTypes;
			}
		}


		[HttpGet]
		[Route("api/{language_id}/availablepaymenttypes")]
		public List<PaymentType> GetAvailablePaymentTypes()
		{
			string languageID = this.RequestContext.RouteData.Values["language_id"] as string;

			int? userID = null;
			if (HttpContext.Current.Request.QueryString["userID"] != null)
			{
				int tempInt;
				bool success = int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out tempInt);
				if (success)
				{
					userID = tempInt;
				}
			}

			int? customerID = null;
			if (HttpContext.Current.Request.QueryString["customerID"] != null)
			{
				int tempInt;
				bool success = int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out tempInt);
				if (success)
				{
					customerID = tempInt;
				}
			}

			// A value that is not an integer counts as missing. For example, userID=abc with no
			// customerID gives 400, while userID=5 alone is accepted.
			if (!userID.HasValue && !customerID.HasValue)
			{
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Either userID or customerID parameter is required."));
			}

			List<PaymentType> paymentTypes = new DataLayer.PaymentTypes().getAvailablePaymentTypes(languageID, userID, customerID);

			if (paymentTypes.Count == 0)
			{
				List<PaymentType> emptyPaymentTypes = new List<PaymentType> { };
				return emptyPaymentTypes;
			}
			else
			{
				return paymentTypes;
			}
		}
	}
}
