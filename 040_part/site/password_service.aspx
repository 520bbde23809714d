<%@ Page Language="C#" Inherits="PasswordService" %>
