<%@ Page Language="C#" Inherits="transaction" %>
