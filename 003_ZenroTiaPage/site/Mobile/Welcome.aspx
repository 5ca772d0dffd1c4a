<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Welcome" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<img src="<%= ImageName %>">
</body></html>
