<%@ WebService Language="C#" Class="VELLEREN.WebService.Class" %>
