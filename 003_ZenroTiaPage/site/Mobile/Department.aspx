<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Department" %>
<!DOCTYPE html>
<html><head>
<title><%= PageTitle %></title>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
<script><%= PageScript %></script>
</body></html>
