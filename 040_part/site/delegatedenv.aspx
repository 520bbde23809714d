<%@ Page Language="C#" Inherits="delegatedenv" %>
<!DOCTYPE html>
<html>
<head>
  <meta charset="utf-8" />
  <title>JALRIRIO</title>
  <% if (bAutoRedirect) { %><meta http-equiv="refresh" content="0;url=<%= Utilities.GetPageLocation(Request, "delegatedenv.Env") %>" /><% } %>
</head>
<body>
  <% if (Session["Error"] != null) { %><div class="error"><%= Session["Error"] %></div><% Session.Remove("Error"); } %>
  <% if (!bAutoRedirect) { %>
  <form method="get" action="index.aspx">
    <select name="Env" title="<%= Utilities.getLocaleMessage("Environment") %>"><%= sEnvList %></select>
    <input type="submit" value="<%= Utilities.getLocaleMessage("Continue") %>" />
  </form>
  <% } %>
</body>
</html>
