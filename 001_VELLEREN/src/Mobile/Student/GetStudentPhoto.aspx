<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.GetStudentPhoto" %>
