<%@ WebService Language="C#" Class="VELLEREN.WebAPI.SMS" %>
