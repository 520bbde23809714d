<%@ Page Language="C#" Inherits="TreeLoader" %>
