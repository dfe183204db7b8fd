/*
 * Reads, creates, updates, toggles and deletes user budgets by passing each route to a new
 * DataLayer.UserBudgets instance. Reads, toggle and delete return the data layer result directly.
 * Create and update turn the data layer's text into either the success response or an HTTP 400.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Models;

namespace WebService.Controllers
{
    public class UserBudgetsController : ApiController
    {
        [HttpGet]
        [Route("api/{language_id}/userbudgets/{user_id}")]
        public List<UserBudget> GetUserBudgets(int user_id)
        {
            // history is true only when the query string value is true in any letter case.
            bool history = System.Web.HttpContext.Current.Request.QueryString["history"] != null && System.Web.HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true";

            var userBudgets = new DataLayer.UserBudgets().getUserBudgets(user_id, history);
            return userBudgets;
        }

        [HttpGet]
        [Route("api/{language_id}/usercurrentbudget/{user_id}/{currency_id}")]
        public UserBudget GetUserBudget(int user_id, int currency_id)
        {
            var userBudget = new DataLayer.UserBudgets().getUserCurrentBudget(user_id, currency_id);
            return userBudget;
        }

        [HttpPost]
        [Route("api/{language_id}/userbudgets")]
        public string CreateUserBudget(UserBudget userBudget)
        {
            var response = new DataLayer.UserBudgets().createUserBudget(userBudget);
            // Success is detected by exact text comparison, so the data layer's wording is part of
            // the contract. Any other string, such as a validation message, becomes the body of a
            // 400 Bad Request.
            if (response == "User budget successfully created.")
            {
                return response;
            }
            else
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, response));
            }
        }

        [HttpPost]
        [Route("api/{language_id}/userbudgets/{userbudget_id}")]
        public string UpdateUserBudget(int userbudget_id, UserBudget userBudget)
        {
            var response = new DataLayer.UserBudgets().updateUserBudget(userbudget_id, userBudget);
            // Follows the same rule as create but with the "updated" wording; the route id and the
            // body are passed to the data layer separately.
            if (response == "User budget successfully updated.")
            {
                return response;
            }
            else
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, response));
            }
        }

        [HttpPut]
        [Route("api/{language_id}/enabledisableuserbudget/{userbudget_id}")]
        public bool EnableDisableUserBudget(int userbudget_id)
        {
            return new DataLayer.UserBudgets().enableDisableUserBudget(userbudget_id);
        }

        [HttpDelete]
        [Route("api/{language_id}/userbudgets/{userbudget_id}")]
        public bool DeleteUserBudget(int userbudget_id)
        {
            return new DataLayer.UserBudgets().deleteUserBudget(userbudget_id);
        }
    }
}
