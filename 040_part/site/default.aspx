<%@ Page Language="C#" %>
<%-- The site's default document: sends the visitor to where the sign-in starts, as index.aspx does. --%>
<% Response.Redirect(Utilities.GetBaseUrl(Request) + Utilities.ComputeLocation("")); %>
