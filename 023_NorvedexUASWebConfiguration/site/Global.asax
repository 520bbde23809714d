<%@ Application Inherits="Norvedex.UAS.Web.Configuration.MvcApplication" Language="C#" %>
