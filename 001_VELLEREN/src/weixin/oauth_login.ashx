<%@ WebHandler Language="C#" Class="VELLEREN.weixin.oauth_login" %>
