<%@ WebHandler Language="C#" Class="VELLEREN.Report.GetXML" %>
