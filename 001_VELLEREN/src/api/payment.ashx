<%@ WebHandler Language="C#" Class="VELLEREN.api.payment" %>
