/*
 * Web API controller for admin user accounts: lookup by id, login, role membership, create,
 * update, single-field update, delete, and password reset and recovery. Each action creates a new
 * AdminUsers data-layer object and hands the work to it. Login and every password change first go
 * through isPasswordValid, whose errors in a ModelStateDictionary come back to the client as a 400
 * response. Login resolves a user id and then reuses GetAdminUser to load the record. Password
 * reset emails the generated password through Amazon SES.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using DataLayer;
using log4net;
using WebService.Utils;
using Models;
using Amazon;
using Amazon.SimpleEmail;
using Amazon.SimpleEmail.Model;

namespace WebService.Controllers
{
    public class AdminUsersController : ApiController
    {
        /// <summary>
        /// One logger named after the declaring type, shared by every request.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // GET: api/adminusers/{id}
        public AdminUser GetAdminUser(int id)
        {
            // For id 0 the data layer is not queried and this empty AdminUser is returned, so id 0
            // never produces a 404.
            AdminUser adminUser = new AdminUser();
            if (id != 0)
            {
                // True only when a "deleted" query parameter exists and lower-cases to "true":
                // ?deleted=TRUE gives true, ?deleted=1 gives false.
                bool deleted = (HttpContext.Current.Request.QueryString["deleted"] != null) && (HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true");
                adminUser = new AdminUsers().getAdminUser(id,deleted);
            }
            if (adminUser == null)
            {
                Log.Error("Admin user not found. (Method:GetAdminUser;id:" + id.ToString() + ")");

                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Admin user not found."));
            }
            return adminUser;
        }

        // GET: api/adminusers?username=username&password=password
        public AdminUser GetLogin(string username, string password)
        {
            int userID;
           userID= new AdminUsers().loginAdminUser(username, password);
            
           // A returned id of 0 means the credentials matched no user.
           if (userID == 0)
            {
                Log.Error("Admin user not found. (Method:GetLogin;username:" + username + ")");

                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Admin user not found."));
            }

           ModelStateDictionary modelState;
            // checkUnique is false here, so only the complexity rules from checkPassword are
            // applied at login.
            if (!isPasswordValid(password, username, out modelState, false))
            {
                // Logs the first error message of the last entry in the dictionary's enumeration
                // order, with the exception of that entry's last error. Errors added with a plain
                // message carry no exception.
                Log.Error("Error ocurred. (Method:GetLogin;username:" + username + ");" + modelState.ElementAt(modelState.Keys.Count - 1).Value.Errors[0].ErrorMessage , modelState.ElementAt(modelState.Keys.Count - 1).Value.Errors[modelState.ElementAt(modelState.Keys.Count - 1).Value.Errors.Count - 1].Exception);

                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }
           // GetAdminUser reads the same request's query string, so a "deleted" parameter on the
           // login call also affects which record is loaded.
           return GetAdminUser(userID);
        }

        public List<AdminUser> GetUsersInRole(string roleName)
        {
            List<AdminUser> users = new AdminUsers().getUsersInRole(roleName);

            // Callers receive a list in both branches, never this method's own null.
            if (users.Count == 0)
            {
                List<AdminUser> empty = new List<AdminUser>();
                return empty;
            }
            else
            {
                return users;
            }
        }
        // POST: api/adminusers
        public int? PostAdminUser(AdminUser user)
        {
            // A null body skips validation and returns null.
            if (user != null)
            {
                ModelStateDictionary ms;
                // The email serves as the username for both the complexity check and the
                // uniqueness check.
                if (!isPasswordValid(user.Password, user.Email, out ms))
                {
                    Log.Error("Error ocurred. (Method:PostAdminUser);" + ms.ElementAt(ms.Keys.Count - 1).Value.Errors[0].ErrorMessage, ms.ElementAt(ms.Keys.Count - 1).Value.Errors[ms.ElementAt(ms.Keys.Count - 1).Value.Errors.Count - 1].Exception);
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
                }
                return new AdminUsers().createAdminUser(user);
            }
            else
                return null;
        }

        // PUT api/adminusers/5
        public void PutAdminUser(int id, AdminUser adminUser)
        {
            // The id comes from the route and the record from the body, and no validation happens
            // before the update.
            new AdminUsers().updateAdminUser(adminUser, id);
        }

        // PATCH api/adminusers
        public bool PatchAdminUser()
        {
           // Takes no input and returns the data layer's result for its bulk password update.
           return new AdminUsers().updatePasswords();
        }

        // PUT: api/adminusers/8/active:1
        [HttpPut]
        [Route("api/{language_id}/adminusers/{id}/{field_value_pair}")]
        public bool PutAdminUserDetail(int id, string field_value_pair)
        {
            // A segment such as "active:1" is passed on unparsed. The route's language_id segment
            // is not bound to any parameter.
            return new AdminUsers().updateAdminUserField(field_value_pair, id);
        }

        // DELETE api/adminusers/8
        public bool DeleteAdminUser(int id)
        {
            return new AdminUsers().deleteAdminUser(id);
        }

        // POST api/adminusers/resetpassword
        public bool PostResetPassword(string email)
        {
            string result = new AdminUsers().resetPassword(email);

            // The email is sent before the result is checked, so it goes out even when
            // resetPassword returns an empty string.
            SendEmail("test@mail.example", email, "Test subject za forgot password service", "generated password: " + result);
            return result != "";
        }

        // POST api/adminusers/recoverypassword
        public bool PostRecoveryPassword(string email, string autopass, string newpass, string confpass)
        {
            bool result = false;
            // When the two new passwords differ, the method returns false without validating or
            // logging anything.
            if (newpass == confpass)
            {
                ModelStateDictionary modelState;
                if (!isPasswordValid(newpass, email, out modelState))
                {
                    Log.Error("Error ocurred. (Method:PostRecoveryPassword;email:" + email + ")", modelState.ElementAt(modelState.Keys.Count - 1).Value.Errors[modelState.ElementAt(modelState.Keys.Count - 1).Value.Errors.Count - 1].Exception);

                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
                }
                result = new AdminUsers().recoveryPassword(email, newpass, autopass);
            }

            return result;
        }

       
        #region helper funkcije

        private void SendEmail(string senderAddress, string receiverAddress,string subject, string body)
        {
            // A new client for the US East 1 region is created for each message and disposed at
            // the end of the using block.
            using (AmazonSimpleEmailServiceClient client = new AmazonSimpleEmailServiceClient(RegionEndpoint.USEast1))
            {
                var sendRequest = new SendEmailRequest
                {
                    Source = senderAddress,
                    Destination = new Destination
                    {
                        ToAddresses =
                        new List<string> { receiverAddress }
                    },
                    Message = new Message
                    {
                        Subject = new Content(subject),
                        Body = new Body
                        {

                            Text = new Content(body)

                        }
                    }
                };
                // Only rejection errors are caught and logged, so any other SES failure reaches
                // the calling action.
                try
                {
                    var response = client.SendEmail(sendRequest);
                }
                catch (MessageRejectedException e)
                {
                    string message = e.Message;
                    Log.Error(message, e);
                }

            }
        }

        /// <summary>
        /// Builds a fresh dictionary on each call and returns false if either check added an error.
        /// checkPassword returns "OK!" on success and otherwise an error message, which is stored
        /// as the model error.
        /// </summary>
        private bool isPasswordValid(string password, string username, out ModelStateDictionary ms, bool checkUnique = true)
        {
            bool result = true;
            ms = new ModelStateDictionary();
            string isValid = AdminUsers.checkPassword(password, username);
            if (isValid != "OK!")
            {
                ms.AddModelError("adminUser.PasswordComplexity", isValid);
            }
            // Short-circuits, so no uniqueness query runs when checkUnique is false.
            var isUnique = !checkUnique || new AdminUsers().isPasswordEmailPairUnique(password, username);

            if (!isUnique)
            {
                ms.AddModelError("adminUser.PasswordEmailPair", "There is already admin user account with the same credentials.");
            }

            if (ms.Count > 0)
                result = false;
            return result;
        }
        
        #endregion
    }
}
