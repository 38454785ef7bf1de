<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Report.GetPreview" %>
