<%@ Page Language="C#" Inherits="mapping" %>
<!DOCTYPE html>
<html>
<head>
  <meta charset="utf-8" />
  <title>JALRIRIO</title>
</head>
<body onload="filter()">
  <% if (Session["Error"] != null) { %><div class="error"><%= Session["Error"] %></div><% Session.Remove("Error"); } %>
  <% if (IsLogginable) { %>
  <form method="post" action="connect.aspx">
    <label><%= Utilities.getLocaleMessage("Repository") %> <select id="Db" name="Db" onchange="filter()"><%= BaseList %></select></label>
    <label><%= Utilities.getLocaleMessage("Profile") %> <select id="Profile" name="Profile" onchange="filter()"><%= RoleList %></select></label>
    <label><%= Utilities.getLocaleMessage("Application") %> <select id="App" name="App"><%= AppList %></select></label>
    <label><%= Utilities.getLocaleMessage("Workspace") %> <select id="Workspace" name="Workspace"><option value=""></option><%= WorkspaceList %></select> <%= WorkspaceMsg %></label>
    <% if (!HasAcceptedPolicy) { %><p><%= Utilities.getLocaleMessage("PrivacyPolicy") %></p><% } %>
    <input type="submit" value="<%= Utilities.getLocaleMessage("Connect") %>" />
    <% if (IsReconnectMode) { %><input type="submit" formaction="connect.aspx?CloseExisting=true" value="<%= Utilities.getLocaleMessage("Connect") %> (CloseExisting)" /><% } %>
  </form>
  <% } %>
  <script>
    // Shows the profiles and workspaces of the chosen repository, and the applications of the chosen profile.
    function filter() {
      var db = document.getElementById('Db'), profile = document.getElementById('Profile');
      if (!db) return;
      [].forEach.call(document.querySelectorAll('#Profile option, #Workspace option[data-for]'), function (o) { o.hidden = o.getAttribute('data-for') != db.value; });
      [].forEach.call(document.querySelectorAll('#App option'), function (o) { o.hidden = o.getAttribute('data-for') != db.value + ' ' + profile.value; });
    }
  </script>
</body>
</html>
