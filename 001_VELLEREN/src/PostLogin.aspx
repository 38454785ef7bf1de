<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.PostLogin" %>
