<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PaymentForm.aspx.cs" Inherits="WebService.PaymentForms.PaymentForm" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>Payment</title>
</head>
<body>
    <%-- The payment gateway fetches this page (CallbackFormUrl) and puts its card form in place of the form below. --%>
    <form id="PensioPaymentForm" runat="server">
    </form>
</body>
</html>
