<%@ WebHandler Language="C#" Class="VELLEREN.Report.request" %>
