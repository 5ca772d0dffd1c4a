<%@ Page Language="C#" Inherits="ZenroTia.Page._Computer_Company" %>
<%@ Register Src="~/Components/Header.ascx" TagPrefix="z" TagName="Header" %>
<%@ Register Src="~/Components/Footer.ascx" TagPrefix="z" TagName="Footer" %>
<!DOCTYPE html>
<html><head>
<title><%= PageTitle %></title>
<%= Me.Css() %>
</head><body>
<z:Header runat="server" />
<%= PageNavigate %>
<span id="blog_company"><img src="/Images/ajax-loader2.gif"></span>
<z:Footer runat="server" />
<script><%= PageScript %>GetList("#blog_company", 11);</script>
</body></html>
