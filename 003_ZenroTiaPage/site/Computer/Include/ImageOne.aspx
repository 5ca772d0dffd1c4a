<%@ Page Language="C#" Inherits="ZenroTia.Page._Computer_Include_ImageOne" %>
<!DOCTYPE html>
<html><head>
<%= Me.Css() %>
</head><body>
<form method="post" enctype="multipart/form-data" action="/Utility/UploadPrc.aspx" target="upload_echo"><input type="file" name="Filedata" required><input type="submit"></form>
<%= PageBuffer %>
<iframe name="upload_echo" src="/Utility/UploadEcho.aspx" style="display:none;" onload="if (this.done) { window.location.replace(window.location.pathname); } this.done = 1;"></iframe>
</body></html>
