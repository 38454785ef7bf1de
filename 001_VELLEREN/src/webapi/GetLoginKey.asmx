<%@ WebService Language="C#" Class="VELLEREN.webapi.GetLoginKey" %>
