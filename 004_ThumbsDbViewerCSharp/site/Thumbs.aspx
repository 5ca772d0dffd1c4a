<%@ Page Language="C#" Inherits="ThumbsDbViewer_CSharp.Thumbs" %>
<!DOCTYPE html>
<html><body><form id="form1" runat="server"><asp:PlaceHolder ID="plcThumbs" runat="server"/></form></body></html>
