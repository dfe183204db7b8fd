/*
 * Sends and checks one-time email codes for two flows: an existing user, keyed by the numeric Id,
 * and a sign-up, keyed by the UserName query value. Each generate endpoint reads Email and
 * UserName from the query string, draws a number from CommonUtils.GetRandomNo, stores it through
 * ContactValidation and mails it via SendEmail only if the store reports success. Each validate
 * endpoint asks ContactValidation whether the email and code match, and also accepts the
 * configured DefaultOTP. The forgot-password endpoint first looks up the user and address from the
 * contact record, then stores and sends the code the same way. Settings are read once into static
 * fields when the class is first used.
 */
using System;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Routing;
using DataLayer;
using Models;
using System.Configuration;
using WebService.Utils;


namespace WebService.Controllers
{
	public class ContactValidationController : ApiController
	{
		/// <summary>
		/// A missing SupportEmail or EmailTemplateImagesUrl setting throws here, when the type is
		/// first initialised, so no request to this controller can succeed.
		/// </summary>
		private static readonly string SenderEmail = ConfigurationManager.AppSettings["SupportEmail"].ToString();
		/// <summary>
		/// Both validate endpoints accept this value as well as the stored code. Both reject codes
		/// of 0 or less first, so if the setting is missing it converts to 0 and never matches.
		/// </summary>
		private static readonly int DefaultOTP = Convert.ToInt32(ConfigurationManager.AppSettings["DefaultOTP"]);
		private static readonly string EmailTemplateImagesUrl = ConfigurationManager.AppSettings["EmailTemplateImagesUrl"].ToString();


		/// <summary>
		/// To generate the OTP to verify Email
		/// </summary>
		[HttpGet]
		[Route("api/{language_id}/EmailOTP/{Id}")]
		public async Task<int> GenerateEmailOTP(int Id)
		{
			string CustomerTheme = string.Empty;
			// LogoURL holds the Email query value and CodeName holds the UserName value. ToString
			// throws if either key is absent, so both must be present even though only Email is
			// checked for blank.
			var LogoURL = HttpContext.Current.Request.QueryString["Email"].ToString();
			var CodeName = HttpContext.Current.Request.QueryString["UserName"].ToString();
			if (HttpContext.Current.Request.QueryString["CustomerTheme"] != null)
				CustomerTheme = HttpContext.Current.Request.QueryString["CustomerTheme"].ToString();
			// The code is drawn before the Email check, and a result of 0 or less is treated as a
			// failure to generate one.
			int OTP = CommonUtils.GetRandomNo();
			if (string.IsNullOrWhiteSpace(LogoURL))
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Email Id required"));
			if (OTP <= 0)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Unable to generate OTP.Please try again"));
			// The store result decides whether the email is sent, but the method returns 1 whether
			// UpdateEmailOTP succeeded or not.
			if (new ContactValidation().UpdateEmailOTP(LogoURL, OTP, Id))
			{
				// The display name comes from the stored customer record for Id, not from the
				// query string as in the sign-up flow.
				var Name = await new ContactValidation().GetCustomerName(Id);
				string CustomerName = Name;
				// The language is fixed to EN here, and the language_id route value is never read.
				await SendEmail(CodeName, OTP, LogoURL, "EN", CustomerTheme, CustomerName);
			}
			return 1;
		}


		/// <summary>
		/// To generate the OTP to verify Email
		/// </summary>
		[HttpGet]
		[Route("api/{language_id}/SignUpEmailOTP")]
		public async Task<int> GenerateSignEmailOTP()
		{
			string CustomerTheme = string.Empty;
			var LogoURL = HttpContext.Current.Request.QueryString["Email"].ToString();
			var CodeName = HttpContext.Current.Request.QueryString["UserName"].ToString();
			// CustomerName falls back to the UserName value when the query omits it.
			string CustomerName = HttpContext.Current.Request.QueryString["CustomerName"] != null ? HttpContext.Current.Request.QueryString["CustomerName"].ToString() : CodeName;
			if (HttpContext.Current.Request.QueryString["CustomerTheme"] != null)
				CustomerTheme = HttpContext.Current.Request.QueryString["CustomerTheme"].ToString();
			int OTP = CommonUtils.GetRandomNo();
			if (string.IsNullOrWhiteSpace(LogoURL))
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Email Id required"));
			if (OTP <= 0)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Unable to generate OTP.Please try again"));
			// The sign-up code is stored against the email and user name rather than a numeric Id,
			// so validating it needs both.
			if (new ContactValidation().UpdateSignUpEmailOTP(LogoURL, OTP, CodeName))
			{
				await SendEmail(CodeName, OTP, LogoURL, "EN", CustomerTheme, CustomerName);
			}
			return 1;
		}

		/// <summary>
		/// To Validate the Email OTP
		/// </summary>
		[HttpGet]
		[Route("api/{language_id}/ValidateOTP/{Id}")]
		public bool ValidateEmailOTP(int Id)
		{
			var OTP = 0;
			// TryParse fails on a missing or non-numeric OTP. Values of 0 or less parse and are
			// rejected by the later check.
			if (!int.TryParse(HttpContext.Current.Request.QueryString["OTP"], out OTP))
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please provide the OTP"));
			if (string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["Email"].ToString()))
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Email Id required"));
			if (OTP <= 0)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please provide the OTP"));
			// The stored code is checked first, and DefaultOTP is compared only when that check
			// fails. A mismatch ends in a 400 rather than false, so the method only ever returns
			// true.
			if (new ContactValidation().ValidateEmailOTP(HttpContext.Current.Request.QueryString["Email"].ToString(), OTP, Id) || OTP == DefaultOTP)
				return true;
			throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please enter the correct OTP"));
		}

		/// <summary>
		/// To Validate SignUp Email OTP
		/// </summary>
		[HttpGet]
		[Route("api/{language_id}/SignUpValidateOTP")]
		public bool ValidatSignUpeEmailOTP()
		{
			var OTP = 0;
			if (!int.TryParse(HttpContext.Current.Request.QueryString["OTP"], out OTP))
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please provide the OTP"));
			if (string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["Email"].ToString()))
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Email Id required"));
			// Unlike the Id-based check, this flow also requires UserName because the sign-up code
			// is stored under it.
			if (string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["UserName"].ToString()))
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "UserName Id required"));
			if (OTP <= 0)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please provide the OTP"));
			if (new ContactValidation().ValidateSignUpEmailOTP(HttpContext.Current.Request.QueryString["Email"].ToString(), OTP, HttpContext.Current.Request.QueryString["UserName"].ToString()) || OTP == DefaultOTP)
				return true;
			throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please enter the correct OTP"));
		}

		/// <summary>
		/// Builds the OTP email and sends it on a separately started task that this method awaits.
		/// The request therefore waits for the send to finish, and any exception from it reaches
		/// the caller.
		/// </summary>
		public async Task SendEmail(string UserName, int OTP, string Email, string LanguageCode, string CustomerTheme, string CustomerName)
		{
			Task task = new Task(() =>
			{
				// A null address skips sending, and the awaited task completes normally.
				if (Email != null)
				{
					string Body = new AutoGeneratedEmailsController().EmailOTPBodyTemplate(LanguageCode, CustomerTheme);
					string RewardCardLogo = EmailTemplateImagesUrl + "BralaLinLogo.png";

					// The body is HTML, so UserName and CustomerName are HTML-encoded before
					// substitution, while the OTP and the configured logo URL are inserted
					// unchanged.
					Body = Body.Replace("{OTP}", OTP.ToString());
					Body = Body.Replace("{UserName}", HttpUtility.HtmlEncode(UserName));
					Body = Body.Replace("{BralaLinLogo}", RewardCardLogo);
					Body = Body.Replace("{CustomerName}", HttpUtility.HtmlEncode(CustomerName));

					string Subject = string.Empty;
					// The subject is looked up by resource key in the given language code.
					Subject = MultiLingualResource.GetText("ET_EmailOTPSubject", LanguageCode);

					new AutoGeneratedEmailsController().SendHtmlEmail(SenderEmail, Email, Subject, Body, null);
				}
			});
			task.Start();
			await task;
		}

		/// <summary>
		/// To generate the OTP to reset the password
		/// </summary>
		[HttpGet]
		[Route("api/{language_id}/ForgotPassOTP/{UserName}")]
		public async Task<UserInfo> GenerateForgotPasswordOTP(string UserName)
		{
			// The first matching row supplies both UserId and Email, and any further rows are
			// ignored.
			DataTable dtContacts = new ContactValidation().GetContactDetails(UserName);
			if (dtContacts.Rows.Count == 0)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "UserName not found"));

			int UserId;
			// A UserId that is not an integer, or a blank Email, is reported as a temporary
			// failure rather than as an unknown user.
			if (!int.TryParse(dtContacts.Rows[0]["UserId"].ToString(), out UserId))
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please try after some time"));

			string Email = dtContacts.Rows[0]["Email"].ToString();
			if (string.IsNullOrWhiteSpace(Email))
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please try after some time"));

			int OTP = CommonUtils.GetRandomNo();
			if (OTP <= 0)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Unable to generate OTP.Please try again"));

			if (new ContactValidation().UpdateEmailOTP(Email, OTP, UserId))
			{
				// An empty theme and no customer name are passed, unlike the two other generate
				// endpoints.
				await SendEmail(UserName, OTP, Email, "EN", "",null);
				return new UserInfo() { UserId = UserId, Email = Email };
			}
			// Null is returned when storing the code fails, and no email is sent in that case.
			return null;
		}
	}
}
