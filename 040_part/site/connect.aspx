<%@ Page Language="C#" Inherits="connect" %>
<%-- Shown when the user already has a session open elsewhere; every other way through the page redirects. --%>
<!DOCTYPE html>
<html>
<head>
  <meta charset="utf-8" />
  <title>JALRIRIO</title>
</head>
<body>
  <p><%= Utilities.getLocaleMessage("AlreadyConnected") %></p>
  <a href="connect.aspx?CloseExisting=true"><%= Utilities.getLocaleMessage("Connect") %></a>
</body>
</html>
