<%@ Page Language="C#" Inherits="norvedex_sys_info" %>
<% if (!m_bReportDumped) { %>
<!DOCTYPE html>
<html>
<head>
  <meta charset="utf-8" />
  <title>JALRIRIO System Information</title>
</head>
<body>
  <form method="post" action="index.aspx">
    <input type="hidden" name="resJson" id="resJson" value="{}" />
    <input type="submit" name="complete" value="Download the report" />
  </form>
  <a href="index.aspx?complete=1">Download the report without the browser's information</a>
</body>
</html>
<% } else { %>
</body></html>
<% } %>
