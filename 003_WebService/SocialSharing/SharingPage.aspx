<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SharingPage.aspx.cs" Inherits="WebService.SocialSharing.SharingPage" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <title></title>
    <%-- Open Graph and Twitter card tags for the shared product, filled in by Page_Load. --%>
    <asp:PlaceHolder ID="metaTags" runat="server" />
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
