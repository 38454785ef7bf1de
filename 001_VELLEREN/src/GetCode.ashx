<%@ WebHandler Language="C#" Class="VELLEREN.GetCode" %>
