<%@ WebService Language="C#" Class="VELLEREN.webapi.Caller" %>
