<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN._Default" %>
