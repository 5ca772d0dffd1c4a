<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_WeiXin_Default" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= UserName %>
<a href="Upload.aspx?listener=<%= UserId %>"><%= Z.C("上传") %></a>
<form method="post" action="Default.aspx?listener=<%= UserId %>"><textarea name="content"></textarea><input type="submit"></form>
<%= PageBuffer %>
</body></html>
