<%@ Page Language="C#" Inherits="index" %>
<% if (m_bShow) { %>
<!DOCTYPE html>
<html>
<head>
  <meta charset="utf-8" />
  <title>JALRIRIO <%= Session["PersonName"] %></title>
  <script>
    var desktop = {
      uri: "<%= Utilities.EscapeStringForJavaScript(sURI) %>",
      css: <%= new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(m_szCssJSON) %>,
      sspVersion: "<%= Utilities.EscapeStringForJavaScript(szSspVersion) %>",
      version: "<%= Utilities.EscapeStringForJavaScript(szCsharpVersion) %>",
      reload: <%= m_bReload ? "true" : "false" %>,
      diagnostic: <%= IsDiagnostic ? "true" : "false" %>
    };
  </script>
  <script src="script/desktop.js"></script>
</head>
<body>
  <div id="desktop" data-uri="<%= HttpUtility.HtmlAttributeEncode(sURI) %>"></div>
</body>
</html>
<% } %>
