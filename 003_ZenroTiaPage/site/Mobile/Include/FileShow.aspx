<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Include_FileShow" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<%= PageBuffer %>
<a href="/Utility/FileDownload.aspx?id=<%= HttpUtility.UrlEncode(Request["id"]) %>"><%= PageFile %></a>
</body></html>
