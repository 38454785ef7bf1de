<%@ WebHandler Language="C#" Class="VELLEREN.api._basic" %>
