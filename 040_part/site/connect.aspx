<%@ Page Language="C#" Inherits="connect" %>
