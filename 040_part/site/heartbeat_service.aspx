<%@ Page Language="C#" Inherits="HeartbeatService" %>
