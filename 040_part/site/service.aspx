<%@ Page Language="C#" Inherits="service" %>
