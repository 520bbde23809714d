<%@ Page Language="C#" Inherits="account" %>
<!DOCTYPE html>
<html lang="<%= szIsoLang %>">
<head>
  <meta charset="utf-8" />
  <title>JALRIRIO</title>
  <script>
    var extManifest = <%= szExtManifest %>;
    var language = { norvedex: "<%= szNorvedexLang %>", id64: "<%= szId64Lang %>" };
    var secInfo = "<%= newPasswordSecInfoJson %>";
  </script>
</head>
<body>
  <% if (getNewPassword) { %>
  <div id="message" class="<%= newPasswordMessageIsFatal ? "error fatal" : "error" %>"></div>
  <script>document.getElementById('message').innerHTML = "<%= newPasswordMessage %>";</script>
  <% if (!newPasswordMessageIsFatal) { %>
  <form method="post" action="account.aspx" autocomplete="off">
    <input name="password1" type="password" placeholder="<%= Utilities.getLocaleMessage("NewPassword") %>" />
    <input name="password2" type="password" placeholder="<%= Utilities.getLocaleMessage("ConfirmPassword") %>" />
    <input name="SecQuest" placeholder="<%= Utilities.getLocaleMessage("SecurityQuestion") %>" />
    <input name="Answer" type="password" placeholder="<%= Utilities.getLocaleMessage("Answer") %>" />
    <input type="submit" name="submitlogin" value="<%= Utilities.getLocaleMessage("Activate") %>" />
  </form>
  <% } %>
  <% } %>
  <%= sContents %>
</body>
</html>
