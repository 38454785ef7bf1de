<%@ WebHandler Language="C#" Class="VELLEREN.weixin.sendvsms" %>
