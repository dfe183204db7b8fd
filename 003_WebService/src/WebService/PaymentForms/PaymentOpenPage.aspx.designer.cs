namespace WebService.PaymentForms
{
    public partial class PaymentOpenPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm PensioPaymentForm;
        protected global::System.Web.UI.WebControls.Label lblOrderID;
        protected global::System.Web.UI.WebControls.Label lblOrder;
        protected global::System.Web.UI.WebControls.Label lblTransText;
        protected global::System.Web.UI.WebControls.Label lblTransaction;
        protected global::System.Web.UI.WebControls.Label lblAmtText;
        protected global::System.Web.UI.WebControls.Label lblAmount;
        protected global::System.Web.UI.WebControls.Label lblError;
        protected global::System.Web.UI.WebControls.Button btnBack;
    }
}
