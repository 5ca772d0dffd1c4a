<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Subject" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageName %>
<%= PageBuffer %>
</body></html>
