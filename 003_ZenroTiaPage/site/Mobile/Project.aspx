<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Project" %>
<!DOCTYPE html>
<html><head>
<title><%= PageTitle %></title>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
</body></html>
