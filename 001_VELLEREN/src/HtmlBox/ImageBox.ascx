<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.HtmlBox.ImageBox" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<input type="hidden" id="SelectedType" runat="server" />
<input type="hidden" id="SelectedName" runat="server" />
<input type="hidden" id="SelectedDiv" runat="server" />
<input type="hidden" id="pos" runat="server" />
<div>
    <asp:TextBox ID="tbxNetFolder" runat="server" ReadOnly="true" Width="300px"></asp:TextBox>
    <asp:ImageButton ID="ibnUp" runat="server" AlternateText="上一级" OnClick="ibnUp_Click" />
    <asp:ImageButton ID="ibnNew" runat="server" AlternateText="新建文件夹" OnClick="ibnNew_Click" />
    <asp:ImageButton ID="ibnRefurbish" runat="server" AlternateText="刷新" OnClick="ibnRefurbish_Click" />
    空间：<uc:Progress ID="Progress1" runat="server" />
</div>
<div id="ImageBox" style="height: 360px; overflow: auto;">
    <asp:DataList ID="dlFiles" runat="server" DataKeyField="Name" RepeatDirection="Horizontal" RepeatColumns="5" OnEditCommand="dlFiles_EditCommand" OnUpdateCommand="dlFiles_UpdateCommand" OnDeleteCommand="dlFiles_DeleteCommand" OnSelectedIndexChanged="dlFiles_SelectedIndexChanged">
        <ItemTemplate>
            <%# ShowThumbnail((int)Eval("Type"), Eval("Name"), (int)Eval("Length"), Eval("Width"), Eval("Height")) %>
            <asp:HiddenField ID="hfdType" runat="server" Value='<%# Eval("Type") %>' />
            <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" Text='<%# Eval("Name") %>'></asp:LinkButton>
            <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("Type") %>' OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton>
        </ItemTemplate>
        <EditItemTemplate>
            <%# ShowThumbnail((int)Eval("Type"), Eval("Name"), (int)Eval("Length"), Eval("Width"), Eval("Height")) %>
            <asp:HiddenField ID="hfdType" runat="server" Value='<%# Eval("Type") %>' />
            <asp:TextBox ID="tbxName" runat="server" Text='<%# System.IO.Path.GetFileNameWithoutExtension(Eval("Name").ToString()) %>' AutoPostBack="true" OnTextChanged="tbxName_TextChanged" Width="90px"></asp:TextBox>
        </EditItemTemplate>
    </asp:DataList>
</div>
<asp:FileUpload ID="FileUpload1" runat="server" />
<asp:Button ID="btnUpFile" runat="server" Text="上 传" OnClick="btnUpFile_Click" />
