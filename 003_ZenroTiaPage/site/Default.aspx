<%@ Page Language="C#" Inherits="ZenroTia.Page._Home_Default" %>
