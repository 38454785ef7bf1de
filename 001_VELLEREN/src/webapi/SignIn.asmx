<%@ WebService Language="C#" Class="VELLEREN.webapi.SignIn" %>
