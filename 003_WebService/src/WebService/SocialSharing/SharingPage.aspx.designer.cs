namespace WebService.SocialSharing
{
    public partial class SharingPage
    {
        protected global::System.Web.UI.WebControls.PlaceHolder metaTags;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
