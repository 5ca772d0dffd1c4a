<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Company" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
<%= PageNavigate %>
<script><%= PageDate %></script>
</body></html>
