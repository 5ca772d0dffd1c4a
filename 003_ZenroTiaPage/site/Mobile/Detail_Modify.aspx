<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Detail_Modify" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
</body></html>
