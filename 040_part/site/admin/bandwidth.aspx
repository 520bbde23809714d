<%@ Page Language="C#" Inherits="admin_bandwidth" %>
