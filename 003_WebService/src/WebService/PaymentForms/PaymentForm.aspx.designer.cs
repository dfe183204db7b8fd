namespace WebService.PaymentForms
{
    public partial class PaymentForm
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm PensioPaymentForm;
    }
}
