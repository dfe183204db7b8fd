/*
 * Reads the Authorization header, decodes a Basic credential from Base64 as UTF-8 and splits it at
 * the first colon. The user name and password go, with the customerId and domain query values, to
 * the DataLayer user login, and a returned user ID of 0 counts as rejection.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace WebService.Filters
{
    /// <summary>
    /// Lets a request through only when its Basic Authorization header holds the user name and password of a user who can sign in,
    /// otherwise answers 401 Unauthorized
    /// </summary>
    public class BasicAuthenticationAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            AuthenticationHeaderValue authorization = actionContext.Request.Headers.Authorization;
            // The value 0 means no user was signed in; any path that leaves it unchanged ends in
            // the 401 below.
            int userID = 0;

            if (authorization != null && authorization.Scheme.Equals("Basic", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(authorization.Parameter))
            {
                string credentials = null;
                try
                {
                    // Malformed Base64 throws FormatException, which is swallowed; credentials
                    // then stays null and the request is answered as unauthorized.
                    credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Parameter));
                }
                catch (FormatException)
                {
                }

                // IndexOf takes the first colon, so "user:pa:ss" gives user "user" and password
                // "pa:ss". The check separator > 0 also rejects an empty user name, since
                // ":secret" gives 0.
                int separator = credentials == null ? -1 : credentials.IndexOf(':');
                if (separator > 0)
                {
                    userID = new DataLayer.Users().loginUser(credentials.Substring(0, separator), credentials.Substring(separator + 1),
                        Utils.QueryStringHelper.GetInt(System.Web.HttpContext.Current, "customerId"), null, System.Web.HttpContext.Current.Request.QueryString["domain"]);
                }
            }

            if (userID == 0)
            {
                // Setting Response stops the pipeline, so the action never runs; the
                // WWW-Authenticate: Basic header asks the client for credentials.
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
                actionContext.Response.Headers.WwwAuthenticate.Add(new AuthenticationHeaderValue("Basic"));
            }
        }
    }
}
