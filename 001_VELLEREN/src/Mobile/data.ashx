<%@ WebHandler Language="C#" Class="VELLEREN.Mobile.data" %>
