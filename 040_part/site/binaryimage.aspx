<%@ Page Language="C#" Inherits="BinaryImage" %>
