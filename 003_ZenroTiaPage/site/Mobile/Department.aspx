<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Department" %>
<!DOCTYPE html>
<html><head>
<title><%= PageTitle %></title>
<%= Me.Css() %>
</head><body>
<div class="sbt" onclick="<%= PageScript %>">&lt;&lt;</div>
<%= PageBuffer %>
</body></html>
