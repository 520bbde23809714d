<%@ Page Language="C#" Inherits="Mobject" %>
