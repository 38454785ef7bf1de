<%@ WebService Language="C#" Class="VELLEREN.webapi.FaceSignIn" %>
