<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.notify" %>
