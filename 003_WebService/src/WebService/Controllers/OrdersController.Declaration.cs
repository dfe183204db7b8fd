using DataLayer;
using Models;
using System.Web;
using System.Web.Http;
using System.Net.Http;
using ExcelDataReader;
using MimeKit;
using Newtonsoft.Json;
using System.Web.Http.ModelBinding.Binders;
using WebService.Utils;
using System.Web.UI.WebControls;
using AltaPayApi;

namespace WebService.Controllers
{
    public partial class OrdersController : BaseController<Order>
    {
    }
}
