<%@ WebHandler Language="C#" Class="VELLEREN.weixin.outputimage" %>
