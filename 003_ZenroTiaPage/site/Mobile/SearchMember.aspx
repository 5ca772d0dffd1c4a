<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_SearchMember" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<form onsubmit="$.get('/Utility/UserFind.aspx', { words: $('#words').val(), mobile: 1 }, function (answer) { $('#members').html(answer); }); return false;"><input id="words" name="words" value="<%= HttpUtility.HtmlAttributeEncode(PageWords) %>"><input type="submit"></form>
<div id="members"><%= PageBuffer %></div>
</body></html>
