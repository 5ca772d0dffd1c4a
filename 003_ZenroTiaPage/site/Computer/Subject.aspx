<%@ Page Language="C#" Inherits="ZenroTia.Page._Computer_Subject" %>
<%@ Register Src="~/Components/Header.ascx" TagPrefix="z" TagName="Header" %>
<%@ Register Src="~/Components/Footer.ascx" TagPrefix="z" TagName="Footer" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<z:Header runat="server" />
<%= PageName %>
<%= PageSay %>
<%= PageBuffer %>
<z:Footer runat="server" />
<script><%= PageSummary %></script>
</body></html>
