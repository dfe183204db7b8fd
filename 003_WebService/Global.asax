<%@ Application Codebehind="Global.asax.cs" Inherits="WebService.Global" Language="C#" %>
