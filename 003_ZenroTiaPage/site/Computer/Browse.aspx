<%@ Page Language="C#" Inherits="ZenroTia.Page._Computer_Browse" %>
<%@ Register Src="~/Components/Header.ascx" TagPrefix="z" TagName="Header" %>
<%@ Register Src="~/Components/Footer.ascx" TagPrefix="z" TagName="Footer" %>
<!DOCTYPE html>
<html><head>
<title><%= PageTitle %></title>
<%= Me.Css() %>
</head><body>
<z:Header runat="server" />
<%= PageBuffer %>
<z:Footer runat="server" />
</body></html>
