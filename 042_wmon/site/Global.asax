<%@ Application Inherits="wmon.WebApiApplication" Language="C#" %>
