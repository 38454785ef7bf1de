<%@ WebHandler Language="C#" Class="VELLEREN.Report.uploadlistening" %>
