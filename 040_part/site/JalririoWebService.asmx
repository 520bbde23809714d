<%@ WebService Language="C#" Class="JalririoWebService" %>
