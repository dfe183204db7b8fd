<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ProductDetails.aspx.cs" Inherits="WebService.SEO.ProductDetails" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <title></title>
    <asp:PlaceHolder ID="phMetaTags" runat="server" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="product">
            <h1><asp:Label ID="lblProductName" runat="server" /></h1>
            <p><asp:Label ID="lblProductDescription" runat="server" /></p>
            <asp:Image ID="imgProductMainImage" runat="server" />
            <asp:DataList ID="dlProductImages" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                <ItemTemplate>
                    <asp:Image ID="imgProductImage" runat="server" ImageUrl='<%# Eval("ImageURL") %>' AlternateText='<%# Eval("ImageAlternativeText") %>' />
                </ItemTemplate>
            </asp:DataList>
        </div>
    </form>
</body>
</html>
