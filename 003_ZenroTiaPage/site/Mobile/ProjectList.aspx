<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_ProjectList" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
</body></html>
