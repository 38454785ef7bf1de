<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.WeiXin.valid" %>
