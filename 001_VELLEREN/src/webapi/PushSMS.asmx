<%@ WebService Language="C#" Class="VELLEREN.webapi.PushSMS" %>
