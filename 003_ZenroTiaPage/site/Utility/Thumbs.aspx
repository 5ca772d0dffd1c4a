<%@ Page Language="C#" Inherits="ZenroTia.Page.Utility_Thumbs" %>
