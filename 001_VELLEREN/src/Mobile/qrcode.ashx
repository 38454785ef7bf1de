<%@ WebHandler Language="C#" Class="VELLEREN.Mobile.qrcode" %>
