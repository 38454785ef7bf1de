<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin_Tools.AnalyzerStudent" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员数据分析</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        学号：<asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox>
        <asp:Button ID="btnShow" runat="server" Text="查 看" OnClick="btnShow_Click" />
        <h4>学员</h4>
        <asp:GridView ID="gdvStudent" runat="server" AutoGenerateColumns="False" DataKeyNames="StudentID" OnRowDeleting="gdvStudent_RowDeleting">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:BoundField DataField="StudentName" HeaderText="姓名" />
                <asp:BoundField DataField="SchoolName" HeaderText="校区" />
                <asp:BoundField DataField="Phone" HeaderText="手机" />
                <asp:BoundField DataField="AvailableMoney" HeaderText="钱包余额" DataFormatString="{0:0.00}" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <h4>收支</h4>
        <asp:GridView ID="gdvPayment" runat="server" AutoGenerateColumns="False" DataKeyNames="PaymentID" OnRowDataBound="gdv_RowDataBound" OnRowDeleting="gdvPayment_RowDeleting">
            <Columns>
                <asp:BoundField DataField="PaymentID" HeaderText="编号" />
                <asp:BoundField DataField="PaymentTypeName" HeaderText="类型" />
                <asp:BoundField DataField="PayMethodName" HeaderText="方式" />
                <asp:BoundField DataField="PayMoney" HeaderText="金额" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:BoundField DataField="TrueName" HeaderText="经办人" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <h4>账单</h4>
        <asp:GridView ID="gdvBill" runat="server" AutoGenerateColumns="False" DataKeyNames="BillID" OnSelectedIndexChanging="gdvBill_SelectedIndexChanging" OnRowDeleting="gdvBill_RowDeleting">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ibnSelect" runat="server" CommandName="Select" ImageUrl='<%# accTheme("node_close.gif") %>' AlternateText="明细" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="BillID" HeaderText="账单号" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" />
                <asp:BoundField DataField="Payables" HeaderText="应收" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Payed" HeaderText="已收" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="TrueName" HeaderText="经办人" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <div id="divBillItems">
            <asp:GridView ID="gvBillItems" runat="server" AutoGenerateColumns="False">
                <Columns>
                    <asp:BoundField DataField="ProductName" HeaderText="项目" />
                    <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.00}" />
                    <asp:BoundField DataField="Amount" HeaderText="数量" DataFormatString="{0:0.##}" />
                    <asp:BoundField DataField="Discount" HeaderText="优惠" DataFormatString="{0:0.00}" />
                    <asp:BoundField DataField="TotalPrice" HeaderText="金额" DataFormatString="{0:0.00}" />
                </Columns>
            </asp:GridView>
        </div>
        <asp:GridView ID="gvItems" runat="server"></asp:GridView>
        <h4>服务</h4>
        <asp:GridView ID="gdvStuService" runat="server" AutoGenerateColumns="False" DataKeyNames="StuServiceID" OnRowDeleting="gdvStuService_RowDeleting">
            <Columns>
                <asp:BoundField DataField="ProductName" HeaderText="服务" />
                <asp:BoundField DataField="StartDate" HeaderText="开始" DataFormatString="{0:d}" />
                <asp:BoundField DataField="EndDate" HeaderText="结束" DataFormatString="{0:d}" />
                <asp:BoundField DataField="Amount" HeaderText="数量" DataFormatString="{0:0.##}" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <h4>退课时</h4>
        <asp:GridView ID="gdvBackLessons" runat="server" AutoGenerateColumns="False" DataKeyNames="BackLessonID" OnRowDeleting="gdvBackLessons_RowDeleting">
            <Columns>
                <asp:BoundField DataField="StuCourseID" HeaderText="课时包" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:BoundField DataField="TrueName" HeaderText="经办人" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <h4>选班</h4>
        <asp:GridView ID="gdvStuClass" runat="server" AutoGenerateColumns="False" DataKeyNames="StuClassID" OnSelectedIndexChanging="gdvStuClass_SelectedIndexChanging" OnRowDeleting="gdvStuClass_RowDeleting">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ibnSelect" runat="server" CommandName="Select" ImageUrl='<%# accTheme("node_close.gif") %>' AlternateText="明细" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="ClassID" HeaderText="班号" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="CourseProgress" HeaderText="已上" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="报班日期" DataFormatString="{0:d}" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <h4>考勤</h4>
        <asp:GridView ID="gdvAttend" runat="server" AutoGenerateColumns="False" DataKeyNames="AttendID" OnRowDeleting="gdvAttend_RowDeleting">
            <Columns>
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:BoundField DataField="StartDate" HeaderText="上课时间" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Remark" HeaderText="课堂表现" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
