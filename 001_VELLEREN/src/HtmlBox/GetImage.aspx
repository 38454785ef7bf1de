<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.HtmlBox.GetImage" %>
