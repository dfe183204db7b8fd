namespace WebService.SEO
{
    public partial class ProductDetails
    {
        protected global::System.Web.UI.WebControls.PlaceHolder phMetaTags;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lblProductName;

        protected global::System.Web.UI.WebControls.Label lblProductDescription;

        protected global::System.Web.UI.WebControls.Image imgProductMainImage;

        protected global::System.Web.UI.WebControls.DataList dlProductImages;
    }
}
