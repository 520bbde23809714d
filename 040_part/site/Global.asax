<%@ Application Inherits="JalririoApplication" Language="C#" %>
