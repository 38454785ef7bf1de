<%@ WebHandler Language="C#" Class="VELLEREN.api._class" %>
