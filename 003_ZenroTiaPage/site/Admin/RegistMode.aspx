<%@ Page Language="C#" Inherits="ZenroTia.Page._Admin_RegistMode" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<form method="post" action="RegistMode.aspx"><%= PageBuffer %><input name="RegistPassword"><input type="submit"></form>
<%= PageResult %>
</body></html>
