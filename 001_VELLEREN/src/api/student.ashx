<%@ WebHandler Language="C#" Class="VELLEREN.api.student" %>
