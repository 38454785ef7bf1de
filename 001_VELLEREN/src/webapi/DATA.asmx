<%@ WebService Language="C#" Class="VELLEREN.webapi.DATA" %>
