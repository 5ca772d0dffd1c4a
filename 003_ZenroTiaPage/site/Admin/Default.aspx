<%@ Page Language="C#" Inherits="ZenroTia.Page._Admin_Default" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
</body></html>
