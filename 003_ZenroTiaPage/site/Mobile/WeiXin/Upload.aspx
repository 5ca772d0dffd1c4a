<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_WeiXin_Upload" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= UserName %>
<form runat="server" enctype="multipart/form-data"><input type="file" name="file" required><input type="submit"></form>
<%= PageHelp %>
</body></html>
