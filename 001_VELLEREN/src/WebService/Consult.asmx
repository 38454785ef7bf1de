<%@ WebService Language="C#" Class="VELLEREN.WebService.Consult" %>
