/*
 * Lists, bulk-creates and deletes a user's logos through DataLayer.UserLogos, using a new
 * data-layer object for each request.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Models;

namespace WebService.Controllers
{
    public class UserLogosController : ApiController
    {
        // GET api/userLogos
        public List<UserLogo> GetUserLogos(int id)
        {
            var userLogos = new DataLayer.UserLogos().getUserLogos(id);
            // No logos for the id yields an empty list rather than a 404.
            if (userLogos.Count == 0)
            {
                var emptyList = new List<UserLogo>();
                return emptyList;
            }

            return userLogos;
        }

        // POST api/userLogos
        public bool CreateUserLogos(List<UserLogo> userLogos)
        {
            var modelState = new ModelStateDictionary();
            // A null or empty body is rejected with a 400 before the data layer is reached. The
            // error goes back under the 'userLogos' model-state key.
            if (userLogos == null || userLogos.Count == 0)
            {
                modelState.AddModelError("userLogos", "userLogos array cannot be empty.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }
            return new DataLayer.UserLogos().createUserLogos(userLogos);
        }

        // DELETE api/userLogos/5
        public bool DeleteUserLogo(int id)
        {
            return new DataLayer.UserLogos().deleteUserLogo(id);
        }
    }
}
