<%@ Page Language="C#" Inherits="ZenroTia.Page._Computer_Include_ProjectAvatar" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<form runat="server" enctype="multipart/form-data"><input type="file" name="file"><input type="submit"></form>
<%= PageEcho %>
</body></html>
