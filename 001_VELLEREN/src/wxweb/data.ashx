<%@ WebHandler Language="C#" Class="VELLEREN.wxweb.data" %>
