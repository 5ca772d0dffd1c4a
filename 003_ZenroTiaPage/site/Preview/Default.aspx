<%@ Page Language="C#" Inherits="ZenroTia.Page._Preview_Default" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<a href="<%= FileName %>"><%= FileExt %></a>
</body></html>
