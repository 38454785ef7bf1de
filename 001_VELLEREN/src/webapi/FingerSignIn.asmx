<%@ WebService Language="C#" Class="VELLEREN.webapi.FingerSignIn" %>
