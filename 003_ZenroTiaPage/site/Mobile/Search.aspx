<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Search" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<form method="get" action="Search.aspx"><input name="words" value="<%= HttpUtility.HtmlAttributeEncode(PageWords) %>"><input type="submit"></form>
<%= PageBuffer %>
</body></html>
