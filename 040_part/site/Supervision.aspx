<%@ Page Language="C#" Inherits="Supervision" %>
