<%@ Application Language="C#" Inherits="ZenroTia.Page.Settings" %>
