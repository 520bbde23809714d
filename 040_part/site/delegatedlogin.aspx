<%@ Page Language="C#" Inherits="delegatedlogin" %>
