<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.GetStudentPhoto" %>
