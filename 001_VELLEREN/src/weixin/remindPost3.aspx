<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.remindPost3" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信提醒</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="labRemind" runat="server"></asp:Label></h3>
        <table>
            <tr><td>提醒名称：</td><td><asp:TextBox ID="tbxRemindName" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>提醒对象：</td><td><asp:DropDownList ID="ddlRemindType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRemindType_SelectedIndexChanged">
                    <asp:ListItem Value="ann">学员</asp:ListItem>
                    <asp:ListItem Value="stuclass">选班</asp:ListItem>
                    <asp:ListItem Value="attend">考勤</asp:ListItem>
                    <asp:ListItem Value="event">事件</asp:ListItem>
                    <asp:ListItem Value="active">定时</asp:ListItem>
                    <asp:ListItem Value="bill">账单</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td>模板：</td><td><asp:DropDownList ID="ddlTemplates" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTemplates_SelectedIndexChanged"></asp:DropDownList>
                <asp:Label ID="labError" runat="server" ForeColor="Red"></asp:Label></td></tr>
            <tr><td>模板ID：</td><td><asp:TextBox ID="tbxTemplateID" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>开头：</td><td><asp:TextBox ID="tbxFirst" runat="server" Width="300px"></asp:TextBox> 颜色 <asp:TextBox ID="tbxFirstColor" runat="server" Width="70px"></asp:TextBox>
                <br /><asp:Label ID="labFirst" runat="server"></asp:Label></td></tr>
            <tr><td>可用数据：</td><td><asp:Label ID="labCoder" runat="server"></asp:Label><br /><asp:TextBox ID="tbxCoder" runat="server" TextMode="MultiLine" Rows="5" Width="300px"></asp:TextBox></td></tr>
            <tr><td>关键字1：</td><td>名称 <asp:TextBox ID="tbxKeyword1Name" runat="server" Width="100px"></asp:TextBox>
                内容 <asp:TextBox ID="tbxKeyword1Coder" runat="server"></asp:TextBox> <asp:DropDownList ID="ddlKeyword1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlKeyword1_SelectedIndexChanged"></asp:DropDownList>
                类型 <asp:DropDownList ID="ddlDataType1" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem Value="thing">文字</asp:ListItem><asp:ListItem Value="character_string">字符串</asp:ListItem><asp:ListItem Value="time">时间</asp:ListItem><asp:ListItem Value="amount">金额</asp:ListItem><asp:ListItem Value="const">固定值</asp:ListItem></asp:DropDownList>
                序号 <asp:DropDownList ID="ddlNum1" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem></asp:DropDownList>
                颜色 <asp:TextBox ID="tbxKeyword1Color" runat="server" Width="70px"></asp:TextBox></td></tr>
            <tr><td>关键字2：</td><td>名称 <asp:TextBox ID="tbxKeyword2Name" runat="server" Width="100px"></asp:TextBox>
                内容 <asp:TextBox ID="tbxKeyword2Coder" runat="server"></asp:TextBox> <asp:DropDownList ID="ddlKeyword2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlKeyword1_SelectedIndexChanged"></asp:DropDownList>
                类型 <asp:DropDownList ID="ddlDataType2" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem Value="thing">文字</asp:ListItem><asp:ListItem Value="character_string">字符串</asp:ListItem><asp:ListItem Value="time">时间</asp:ListItem><asp:ListItem Value="amount">金额</asp:ListItem><asp:ListItem Value="const">固定值</asp:ListItem></asp:DropDownList>
                序号 <asp:DropDownList ID="ddlNum2" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem></asp:DropDownList>
                颜色 <asp:TextBox ID="tbxKeyword2Color" runat="server" Width="70px"></asp:TextBox></td></tr>
            <tr><td>关键字3：</td><td>名称 <asp:TextBox ID="tbxKeyword3Name" runat="server" Width="100px"></asp:TextBox>
                内容 <asp:TextBox ID="tbxKeyword3Coder" runat="server"></asp:TextBox> <asp:DropDownList ID="ddlKeyword3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlKeyword1_SelectedIndexChanged"></asp:DropDownList>
                类型 <asp:DropDownList ID="ddlDataType3" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem Value="thing">文字</asp:ListItem><asp:ListItem Value="character_string">字符串</asp:ListItem><asp:ListItem Value="time">时间</asp:ListItem><asp:ListItem Value="amount">金额</asp:ListItem><asp:ListItem Value="const">固定值</asp:ListItem></asp:DropDownList>
                序号 <asp:DropDownList ID="ddlNum3" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem></asp:DropDownList>
                颜色 <asp:TextBox ID="tbxKeyword3Color" runat="server" Width="70px"></asp:TextBox></td></tr>
            <tr><td>关键字4：</td><td>名称 <asp:TextBox ID="tbxKeyword4Name" runat="server" Width="100px"></asp:TextBox>
                内容 <asp:TextBox ID="tbxKeyword4Coder" runat="server"></asp:TextBox> <asp:DropDownList ID="ddlKeyword4" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlKeyword1_SelectedIndexChanged"></asp:DropDownList>
                类型 <asp:DropDownList ID="ddlDataType4" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem Value="thing">文字</asp:ListItem><asp:ListItem Value="character_string">字符串</asp:ListItem><asp:ListItem Value="time">时间</asp:ListItem><asp:ListItem Value="amount">金额</asp:ListItem><asp:ListItem Value="const">固定值</asp:ListItem></asp:DropDownList>
                序号 <asp:DropDownList ID="ddlNum4" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem></asp:DropDownList>
                颜色 <asp:TextBox ID="tbxKeyword4Color" runat="server" Width="70px"></asp:TextBox></td></tr>
            <tr><td>关键字5：</td><td>名称 <asp:TextBox ID="tbxKeyword5Name" runat="server" Width="100px"></asp:TextBox>
                内容 <asp:TextBox ID="tbxKeyword5Coder" runat="server"></asp:TextBox> <asp:DropDownList ID="ddlKeyword5" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlKeyword1_SelectedIndexChanged"></asp:DropDownList>
                类型 <asp:DropDownList ID="ddlDataType5" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem Value="thing">文字</asp:ListItem><asp:ListItem Value="character_string">字符串</asp:ListItem><asp:ListItem Value="time">时间</asp:ListItem><asp:ListItem Value="amount">金额</asp:ListItem><asp:ListItem Value="const">固定值</asp:ListItem></asp:DropDownList>
                序号 <asp:DropDownList ID="ddlNum5" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem></asp:DropDownList>
                颜色 <asp:TextBox ID="tbxKeyword5Color" runat="server" Width="70px"></asp:TextBox></td></tr>
            <tr><td>结尾：</td><td><asp:TextBox ID="tbxRemark" runat="server" Width="300px"></asp:TextBox> 颜色 <asp:TextBox ID="tbxRemarkColor" runat="server" Width="70px"></asp:TextBox>
                <br /><asp:Label ID="labRemark" runat="server"></asp:Label></td></tr>
            <tr><td>详情：</td><td><asp:DropDownList ID="ddlDetails" runat="server"><asp:ListItem Value="1">显示</asp:ListItem><asp:ListItem Value="0">不显示</asp:ListItem></asp:DropDownList></td></tr>
            <tr><td>详情内容：</td><td><asp:TextBox ID="tbxContent" runat="server" TextMode="MultiLine" Rows="5" Width="400px"></asp:TextBox></td></tr>
            <tr id="trArticle" runat="server"><td>图文：</td><td><asp:DropDownList ID="ddlArticle" runat="server"></asp:DropDownList></td></tr>
            <tr><td>状态：</td><td><asp:DropDownList ID="ddlLockState" runat="server"><asp:ListItem Value="1">启用</asp:ListItem><asp:ListItem Value="0">停用</asp:ListItem></asp:DropDownList></td></tr>
            <tr id="trEvent" runat="server"><td>发送：</td><td>
                <asp:Panel ID="panStartDays" runat="server">提前 <asp:DropDownList ID="ddlStartDays" runat="server"><asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem></asp:DropDownList> 天</asp:Panel>
                <asp:Panel ID="panHours" runat="server"><asp:DropDownList ID="ddlHS" runat="server"><asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="11">11</asp:ListItem><asp:ListItem Value="12">12</asp:ListItem><asp:ListItem Value="13">13</asp:ListItem><asp:ListItem Value="14">14</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="16">16</asp:ListItem><asp:ListItem Value="17">17</asp:ListItem><asp:ListItem Value="18">18</asp:ListItem><asp:ListItem Value="19">19</asp:ListItem><asp:ListItem Value="20">20</asp:ListItem><asp:ListItem Value="21">21</asp:ListItem><asp:ListItem Value="22">22</asp:ListItem><asp:ListItem Value="23">23</asp:ListItem></asp:DropDownList> 至 <asp:DropDownList ID="ddlHE" runat="server"><asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="11">11</asp:ListItem><asp:ListItem Value="12">12</asp:ListItem><asp:ListItem Value="13">13</asp:ListItem><asp:ListItem Value="14">14</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="16">16</asp:ListItem><asp:ListItem Value="17">17</asp:ListItem><asp:ListItem Value="18">18</asp:ListItem><asp:ListItem Value="19">19</asp:ListItem><asp:ListItem Value="20">20</asp:ListItem><asp:ListItem Value="21">21</asp:ListItem><asp:ListItem Value="22">22</asp:ListItem><asp:ListItem Value="23">23</asp:ListItem></asp:DropDownList> 点</asp:Panel>
                <asp:Panel ID="panTimes" runat="server"><asp:DropDownList ID="ddlHour" runat="server"><asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="11">11</asp:ListItem><asp:ListItem Value="12">12</asp:ListItem><asp:ListItem Value="13">13</asp:ListItem><asp:ListItem Value="14">14</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="16">16</asp:ListItem><asp:ListItem Value="17">17</asp:ListItem><asp:ListItem Value="18">18</asp:ListItem><asp:ListItem Value="19">19</asp:ListItem><asp:ListItem Value="20">20</asp:ListItem><asp:ListItem Value="21">21</asp:ListItem><asp:ListItem Value="22">22</asp:ListItem><asp:ListItem Value="23">23</asp:ListItem></asp:DropDownList>:<asp:DropDownList ID="ddlMin" runat="server"><asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="10">10</asp:ListItem><asp:ListItem Value="15">15</asp:ListItem><asp:ListItem Value="20">20</asp:ListItem><asp:ListItem Value="25">25</asp:ListItem><asp:ListItem Value="30">30</asp:ListItem><asp:ListItem Value="35">35</asp:ListItem><asp:ListItem Value="40">40</asp:ListItem><asp:ListItem Value="45">45</asp:ListItem><asp:ListItem Value="50">50</asp:ListItem><asp:ListItem Value="55">55</asp:ListItem></asp:DropDownList></asp:Panel>
                <asp:Panel ID="panMaxCount" runat="server">最多 <asp:DropDownList ID="ddlMaxCount" runat="server"><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem></asp:DropDownList> 次</asp:Panel>
                <asp:Panel ID="panSMS" runat="server"><asp:CheckBox ID="cbxSMS" runat="server" Text="同时发短信" /></asp:Panel></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
                <span id="__mt_labBack" runat="server" class="back"><a href="remind.aspx">返回</a></span></td></tr>
        </table>
    </form>
</body>
</html>
