<%@ Page Language="C#" Inherits="_Utility_UploadPrc" %>
