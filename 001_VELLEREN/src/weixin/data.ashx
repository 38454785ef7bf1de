<%@ WebHandler Language="C#" Class="VELLEREN.weixin.data" %>
