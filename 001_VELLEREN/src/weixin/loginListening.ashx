<%@ WebHandler Language="C#" Class="VELLEREN.weixin.loginListening" %>
