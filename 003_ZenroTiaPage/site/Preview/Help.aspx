<%@ Page Language="C#" Inherits="ZenroTia.Page._Preview_Help" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= ServerName %>
</body></html>
