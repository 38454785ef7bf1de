<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.ReportServer" %>
