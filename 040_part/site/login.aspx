<%@ Page Language="C#" Inherits="login" %>
<!DOCTYPE html>
<html>
<head>
  <meta charset="utf-8" />
  <title>JALRIRIO</title>
</head>
<body>
  <%= m_szASPChecksErrorMsg %>
  <% if (Session["Error"] != null) { %><div class="error"><%= Session["Error"] %></div><% Session.Remove("Error"); } %>
  <% if (bHasEnv) { %>
  <form method="post" action="megaauthentication.aspx" autocomplete="off">
    <% if (!string.IsNullOrEmpty(sEnvList)) { %>
    <select name="Env" title="<%= Utilities.getLocaleMessage("Environment") %>"><%= sEnvList %></select>
    <% } %>
    <input name="NorvedexUser" placeholder="<%= Utilities.getLocaleMessage("Login") %>" />
    <input name="passwd" type="password" placeholder="<%= Utilities.getLocaleMessage("Password") %>" />
    <input type="submit" value="<%= Utilities.getLocaleMessage("SignIn") %>" />
  </form>
  <a href="account.aspx"><%= Utilities.getLocaleMessage("LostPassword") %></a>
  <% } %>
</body>
</html>
