<%@ Page Language="C#" Inherits="ZenroTia.Page._Computer_Include_DepartmentCreate" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
</body></html>
