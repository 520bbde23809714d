<%@ Page Language="C#" Inherits="drwcmd" %>
