/*
 * Code-behind for an ASP.NET Web Forms page whose load handler does nothing.
 */
using System;

namespace WebService.PaymentForms
{
    public partial class PaymentForm : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
