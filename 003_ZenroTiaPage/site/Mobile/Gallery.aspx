<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Gallery" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
</body></html>
