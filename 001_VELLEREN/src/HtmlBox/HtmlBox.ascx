<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.HtmlBox.HtmlBox" %>
<div id="div_editParent" runat="server" style="position: relative; width: 600px; height: 300px;">
    <div id="div_border" runat="server" style="position: absolute; top: 0; bottom: 0; left: 0; right: 0; border: solid 1px #B9B7AE;">
        <div id="div_header" runat="server" style="position: absolute; top: 0; left: 0; right: 0; height: 26px;"></div>
        <div id="div_edit" runat="server" style="position: absolute; top: 27px; bottom: 24px; left: 1px; right: 1px;">
            <iframe id="HtmlEdit" runat="server" frameborder="0" style="width: 100%; height: 100%;"></iframe>
        </div>
        <div id="div_footer" runat="server" style="position: absolute; bottom: 0; left: 1px; right: 1px; height: 22px;">
            <div id="BtnDesign" runat="server" class="div_editbtn">设计</div>
            <div id="BtnSource" runat="server" class="div_editbtn">源码</div>
        </div>
    </div>
</div>
<input type="hidden" id="hidContent" runat="server" />
<input type="hidden" id="hidMode" runat="server" />
