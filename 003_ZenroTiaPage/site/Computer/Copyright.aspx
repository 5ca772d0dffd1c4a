<%@ Page Language="C#" Inherits="ZenroTia.Page._Computer_Copyright" %>
