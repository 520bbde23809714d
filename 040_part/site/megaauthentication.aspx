<%@ Page Language="C#" Inherits="megaauthentication" %>
