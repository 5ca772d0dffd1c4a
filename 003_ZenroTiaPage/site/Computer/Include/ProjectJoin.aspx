<%@ Page Language="C#" Inherits="ZenroTia.Page._Computer_Include_ProjectJoin" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
</body></html>
