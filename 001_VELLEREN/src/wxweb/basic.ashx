<%@ WebHandler Language="C#" Class="VELLEREN.wxweb.basic" %>
