<%@ Control Language="C#" Inherits="ZenroTia.Page.Components_Header" %>
<%= PageBuffer %>
