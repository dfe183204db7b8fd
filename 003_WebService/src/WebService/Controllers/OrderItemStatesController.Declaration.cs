using DataLayer;
using Models;
using System.Net.Http;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {
    }
}
