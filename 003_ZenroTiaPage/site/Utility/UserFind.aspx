<%@ Page Language="C#" Inherits="ZenroTia.Page._Utility_UserFind" %>
