using System.Web.Http;
using WebService.Filters;

namespace WebService.Controllers
{
    /// <summary>
    /// Used only to test authentication, 
    /// </summary>
    public class AuthenticationTestController : ApiController
    {
        /// <summary>
        /// Only when you have sucessfuly logged in you should be able to access this method -> as a test case for token based authentication
        /// </summary>
        /// <returns></returns>
        [BasicAuthentication]
        public string GetAuthentication()
        {
            return "OK";
        }
    }
}
