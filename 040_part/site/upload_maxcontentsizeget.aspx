<%@ Page Language="C#" Inherits="upload_maxcontentsizeget" %>
