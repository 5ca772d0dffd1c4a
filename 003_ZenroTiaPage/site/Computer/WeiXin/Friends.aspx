<%@ Page Language="C#" Inherits="ZenroTia.Page._Computer_WeiXin_Friends" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
</body></html>
