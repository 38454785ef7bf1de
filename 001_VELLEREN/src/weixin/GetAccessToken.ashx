<%@ WebHandler Language="C#" Class="VELLEREN.weixin.GetAccessToken" %>
