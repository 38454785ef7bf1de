<%@ WebService Language="C#" Class="VELLEREN.webapi.Print" %>
