<%@ Page Language="C#" Inherits="ZenroTia.Page._Utility_MarksPrc" %>
