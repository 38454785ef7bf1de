<%@ WebService Language="C#" Class="VELLEREN.webapi.Push" %>
