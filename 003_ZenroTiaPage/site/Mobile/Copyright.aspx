<%@ Page Language="C#" Inherits="ZenroTia.Page._Mobile_Copyright" %>
