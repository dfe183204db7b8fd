<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PaymentSuccessPage.aspx.cs" Inherits="WebService.PaymentForms.PaymentSuccessPage" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title><%: WebService.Utils.MultiLingualResource.GetText("Order_Received", Request.QueryString["lang"] ?? "en") %></title>
</head>
<body>
    <form id="PensioPaymentForm" runat="server">
        <div class="payment-result payment-success">
            <h1 id="htext" runat="server"><%: WebService.Utils.MultiLingualResource.GetText("Order_Received", Request.QueryString["lang"] ?? "en") %></h1>
            <table>
                <tr>
                    <td><asp:Label ID="lblOrderID" runat="server" /></td>
                    <td><asp:Label ID="lblOrder" runat="server" /></td>
                </tr>
                <tr>
                    <td><asp:Label ID="lblTransText" runat="server" /></td>
                    <td><asp:Label ID="lblTransaction" runat="server" /></td>
                </tr>
                <tr>
                    <td><asp:Label ID="lblAmtText" runat="server" /></td>
                    <td><asp:Label ID="lblAmount" runat="server" /></td>
                </tr>
            </table>
            <p><asp:CheckBox ID="chkSave" runat="server" Visible="false" /></p>
            <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
            <p><asp:Label ID="lblResult" runat="server" /></p>
        </div>
    </form>
</body>
</html>
