<%@ Page Language="C#" Inherits="extref" %>
