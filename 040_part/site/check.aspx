<%@ Page Language="C#" Inherits="check" %>
