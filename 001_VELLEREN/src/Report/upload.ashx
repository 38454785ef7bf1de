<%@ WebHandler Language="C#" Class="VELLEREN.Report.upload" %>
