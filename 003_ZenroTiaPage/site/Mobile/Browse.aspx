<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Browse" %>
<!DOCTYPE html>
<html><head>
<title><%= PageTitle %></title>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
</body></html>
