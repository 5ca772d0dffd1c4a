<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Blog" %>
<!DOCTYPE html>
<html><head>
<title><%= PageTitle %></title>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
<script><%= PageCommands %></script>
</body></html>
