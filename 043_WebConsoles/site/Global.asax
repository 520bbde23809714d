<%@ Application Inherits="WebConsoles.WebApiApplication" Language="C#" %>
