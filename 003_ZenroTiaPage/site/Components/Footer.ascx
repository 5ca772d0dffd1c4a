<%@ Control Language="C#" Inherits="ZenroTia.Page.Components_Footer" %>
<%= PageBuffer %>
