<%@ Page Language="C#" Inherits="ZenroTia.Page._Computer_Include_AvatarFix" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageEcho %>
</body></html>
