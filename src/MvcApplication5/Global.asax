<%@ Application Inherits="MvcApplication5.MvcApplication" Language="C#" %>
