-- 自定义报表：Content 为报表的 XSL（站点 App_Data/Report/sys_Report_编号.xsl 存在时以文件为准），
-- DataSetID 指向 DataSet 表（DataSetName 随数据集改名，Constraint.UpdateDataSet）；Location 为报表的位置（1 学员、2 班级、3 报班、4 班级学员、5 消费单、
-- 6 充值单、7 考勤单、8 出入库单、9 领用单、10 调拨单、11 损溢单）；IsDefault = 1 的为该位置的默认单据报表；
-- LockState 1 启用；GroupAndUsers 为“0$组编号|1$用户编号”，Allow 不为 0 时只有其中的组与用户可读，为 0 时其中的不可读。
CREATE TABLE Report (
    ReportID int IDENTITY(1,1) PRIMARY KEY,
    ReportName nvarchar(100) NOT NULL,
    Location int NOT NULL DEFAULT 0,
    IsDefault int NOT NULL DEFAULT 0,
    DataSetID int NOT NULL DEFAULT 0,
    DataSetName nvarchar(100) NULL,
    Content ntext NULL,
    Allow int NOT NULL DEFAULT 0,
    GroupAndUsers nvarchar(1000) NULL,
    Remark nvarchar(500) NULL,
    Orders int NOT NULL DEFAULT 0,
    LockState int NOT NULL DEFAULT 1
);
-- 新库的默认单据报表：每类单据一个启用的默认报表（IsDefault 1，LockState 1），以名称连到它的数据集；
-- 数据集以打印链接传来的单据编号（@KeyID，数字）取单据，有明细的单据再取明细（第二个 Select，XML 中为 Table1）。
-- 消费单（含退货单，BillTypeID 0）：Bill 与它的收费项 BillItem；金额为 单价 × 数量 + 优惠（BillItem.Discount）。
INSERT INTO DataSet (DataSetName, ParamName, ParamType, Content, Remark, LockState) VALUES (N'消费单', N'@KeyID', 1, N'Select * from Bill where BillID = @KeyID; Select * from BillItem where BillID = @KeyID order by BillItemID', N'按单号取消费单与收费项', 1);
INSERT INTO Report (ReportName, Location, IsDefault, DataSetID, DataSetName, Content, Allow, GroupAndUsers, LockState) VALUES (N'消费单', 5, 1, (SELECT MAX(DataSetID) FROM DataSet WHERE DataSetName = N'消费单'), N'消费单', N'<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"><xsl:param name="PrintTrueName"/><xsl:template match="/"><xsl:variable name="b" select="NewDataSet/Table"/>
<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>15mm</pageleft><pageright>15mm</pageright><pagetop>15mm</pagetop><pagebottom>15mm</pagebottom><doctype>2</doctype></pagesetting></head><body>
<text x="0" y="0" width="180mm" style="font-size:16;text-align:center"><xsl:choose><xsl:when test="$b/BillTypeID = 0">退货单</xsl:when><xsl:otherwise>消费单</xsl:otherwise></xsl:choose></text>
<text x="0" y="12mm">单号：<xsl:value-of select="$b/BillID"/></text><text x="100mm" y="12mm">日期：<xsl:value-of select="substring($b/DateAndTime, 1, 10)"/></text>
<text x="0" y="19mm">学员：<xsl:value-of select="$b/StudentName"/></text><text x="100mm" y="19mm">经办：<xsl:value-of select="$PrintTrueName"/></text>
<table x="0" y="27mm" width="180mm" maxlines="20" style="border:0.2mm;padding:1mm"><thead><tr><td>项目</td><td width="30mm">数量</td><td width="30mm">单价</td><td width="30mm">金额</td></tr></thead>
<tbody><xsl:for-each select="NewDataSet/Table1"><tr><td><xsl:value-of select="ProductName"/></td><td><xsl:value-of select="Amount"/><xsl:value-of select="UnitName"/></td><td><xsl:value-of select="format-number(UnitPrice, ''0.00'')"/></td><td><xsl:value-of select="format-number(UnitPrice * Amount + Discount, ''0.00'')"/></td></tr></xsl:for-each></tbody>
<tfoot><tr><td>合计</td><td></td><td></td><td><xsl:value-of select="format-number($b/Payables, ''0.00'')"/></td></tr></tfoot></table>
</body></html></xsl:template></xsl:stylesheet>', 0, N'', 1);
-- 充值单：Payment 一行（类型、方式、金额）
INSERT INTO DataSet (DataSetName, ParamName, ParamType, Content, Remark, LockState) VALUES (N'充值单', N'@KeyID', 1, N'Select * from Payment where PaymentID = @KeyID', N'按编号取充值记录', 1);
INSERT INTO Report (ReportName, Location, IsDefault, DataSetID, DataSetName, Content, Allow, GroupAndUsers, LockState) VALUES (N'充值单', 6, 1, (SELECT MAX(DataSetID) FROM DataSet WHERE DataSetName = N'充值单'), N'充值单', N'<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"><xsl:param name="PrintTrueName"/><xsl:template match="/"><xsl:variable name="p" select="NewDataSet/Table"/>
<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>15mm</pageleft><pageright>15mm</pageright><pagetop>15mm</pagetop><pagebottom>15mm</pagebottom><doctype>2</doctype></pagesetting></head><body>
<text x="0" y="0" width="180mm" style="font-size:16;text-align:center">充值单</text>
<text x="0" y="12mm">单号：<xsl:value-of select="$p/PaymentID"/></text><text x="100mm" y="12mm">日期：<xsl:value-of select="substring($p/DateAndTime, 1, 10)"/></text>
<text x="0" y="19mm">学员：<xsl:value-of select="$p/StudentName"/></text><text x="100mm" y="19mm">经办：<xsl:value-of select="$PrintTrueName"/></text>
<text x="0" y="26mm">类型：<xsl:value-of select="$p/PaymentTypeName"/></text><text x="100mm" y="26mm">方式：<xsl:value-of select="$p/PayMethodName"/></text>
<text x="0" y="33mm">金额：<xsl:value-of select="format-number($p/PayMoney, ''0.00'')"/></text>
</body></html></xsl:template></xsl:stylesheet>', 0, N'', 1);
-- 考勤单：Attend 一行，学员与班级取自报班 StuClass，上课时间取自课次 LessonTime
INSERT INTO DataSet (DataSetName, ParamName, ParamType, Content, Remark, LockState) VALUES (N'考勤单', N'@KeyID', 1, N'Select Attend.AttendID, Attend.Lessons, Attend.Price, StuClass.StudentName, StuClass.ClassName, LessonTime.StartDate from Attend, StuClass, LessonTime where Attend.StuClassID = StuClass.StuClassID and Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.AttendID = @KeyID', N'按考勤编号取考勤', 1);
INSERT INTO Report (ReportName, Location, IsDefault, DataSetID, DataSetName, Content, Allow, GroupAndUsers, LockState) VALUES (N'考勤单', 7, 1, (SELECT MAX(DataSetID) FROM DataSet WHERE DataSetName = N'考勤单'), N'考勤单', N'<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"><xsl:param name="PrintTrueName"/><xsl:template match="/"><xsl:variable name="a" select="NewDataSet/Table"/>
<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>15mm</pageleft><pageright>15mm</pageright><pagetop>15mm</pagetop><pagebottom>15mm</pagebottom><doctype>2</doctype></pagesetting></head><body>
<text x="0" y="0" width="180mm" style="font-size:16;text-align:center">考勤单</text>
<text x="0" y="12mm">单号：<xsl:value-of select="$a/AttendID"/></text><text x="100mm" y="12mm">上课时间：<xsl:value-of select="translate(substring($a/StartDate, 1, 16), ''T'', '' '')"/></text>
<text x="0" y="19mm">学员：<xsl:value-of select="$a/StudentName"/></text><text x="100mm" y="19mm">经办：<xsl:value-of select="$PrintTrueName"/></text>
<text x="0" y="26mm">班级：<xsl:value-of select="$a/ClassName"/></text><text x="100mm" y="26mm">课时：<xsl:value-of select="$a/Lessons"/></text>
<text x="0" y="33mm">金额：<xsl:value-of select="format-number($a/Price, ''0.00'')"/></text>
</body></html></xsl:template></xsl:stylesheet>', 0, N'', 1);
-- 出入库单（Batch 与明细 BatchItem）、领用单、调拨单、损溢单（Commodity/InBatch、OutBatch、UseCommodity、TuneOutList、Scrapped 的“打印”）
INSERT INTO DataSet (DataSetName, ParamName, ParamType, Content, Remark, Orders, LockState) VALUES (N'出入库单', N'@KeyID', 1,
    N'Select * from Batch where BatchID = @KeyID; Select BatchItem.CommodityName, StoCommodity.StoreroomName, BatchItem.PurchasePrice, BatchItem.Amount, BatchItem.UnitName, (BatchItem.PurchasePrice * BatchItem.Amount) as TotalPrice from BatchItem inner join StoCommodity on BatchItem.StoCommodityID = StoCommodity.StoCommodityID where BatchItem.BatchID = @KeyID order by BatchItem.BatchItemID',
    N'入库单与退货单及其明细', 7, 1);
INSERT INTO DataSet (DataSetName, ParamName, ParamType, Content, Remark, Orders, LockState) VALUES (N'领用单', N'@KeyID', 1,
    N'Select UseCommodity.*, StoCommodity.StoreroomName from UseCommodity, StoCommodity where UseCommodity.StoCommodityID = StoCommodity.StoCommodityID and UseCommodity.UseCommodityID = @KeyID',
    N'领用与借用', 8, 1);
INSERT INTO DataSet (DataSetName, ParamName, ParamType, Content, Remark, Orders, LockState) VALUES (N'调拨单', N'@KeyID', 1,
    N'Select TuneOut.*, StoCommodity.CommodityName, StoCommodity.StoreroomName, Sto2.StoreroomName as ToStoreroomName from TuneOut, StoCommodity, StoCommodity as Sto2 where TuneOut.StoCommodityID = StoCommodity.StoCommodityID and TuneOut.ToStoCommodityID = Sto2.StoCommodityID and TuneOut.TuneOutID = @KeyID',
    N'仓库之间的调拨', 9, 1);
INSERT INTO DataSet (DataSetName, ParamName, ParamType, Content, Remark, Orders, LockState) VALUES (N'损溢单', N'@KeyID', 1,
    N'Select Scrapped.*, StoCommodity.StoreroomName from Scrapped, StoCommodity where Scrapped.StoCommodityID = StoCommodity.StoCommodityID and Scrapped.ScrappedID = @KeyID',
    N'商品的损坏与丢失', 10, 1);
INSERT INTO Report (ReportName, Location, IsDefault, DataSetID, DataSetName, Content, Allow, GroupAndUsers, Orders, LockState)
SELECT N'出入库单', 8, 1, DataSetID, DataSetName, N'<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:param name="PrintTrueName"/>
<xsl:template match="/">
<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>15mm</pageleft><pageright>15mm</pageright><pagetop>15mm</pagetop><pagebottom>15mm</pagebottom><doctype>2</doctype></pagesetting>
<style>.title { font-size: 16; font-weight: bold; text-align: center }
.grid { border: 0.2mm solid black; padding: 1mm }</style></head>
<body><xsl:for-each select="NewDataSet/Table">
<text x="0" y="0" width="180mm" height="10mm" class="title"><xsl:choose><xsl:when test="BatchTypeID = 1">入库单</xsl:when><xsl:otherwise>退货单</xsl:otherwise></xsl:choose></text>
<text x="0" y="12mm" width="180mm" height="6mm">单号：<xsl:value-of select="BatchID"/>　日期：<xsl:value-of select="translate(substring(DateAndTime, 1, 16), ''T'', '' '')"/></text>
<text x="0" y="18mm" width="180mm" height="6mm">供应商：<xsl:value-of select="ProviderName"/>　经办：<xsl:value-of select="$PrintTrueName"/></text>
<table x="0" y="26mm" width="180mm" maxlines="30" class="grid">
<thead><tr height="7mm"><td>商品</td><td width="30mm">仓库</td><td width="25mm">进价</td><td width="20mm">数量</td><td width="15mm">单位</td><td width="25mm">金额</td></tr></thead>
<tbody><xsl:for-each select="../Table1"><tr height="7mm"><td><xsl:value-of select="CommodityName"/></td><td><xsl:value-of select="StoreroomName"/></td><td><xsl:value-of select="format-number(PurchasePrice, ''0.00'')"/></td><td><xsl:value-of select="Amount"/></td><td><xsl:value-of select="UnitName"/></td><td><xsl:value-of select="format-number(TotalPrice, ''0.00'')"/></td></tr></xsl:for-each></tbody>
<tfoot><tr height="7mm"><td>合计</td><td></td><td></td><td><xsl:value-of select="TotalAmount"/></td><td></td><td><xsl:value-of select="format-number(TotalPurchasePrice, ''0.00'')"/></td></tr></tfoot>
</table>
</xsl:for-each></body></html>
</xsl:template>
</xsl:stylesheet>', 0, N'', 8, 1 FROM DataSet WHERE DataSetName = N'出入库单';
INSERT INTO Report (ReportName, Location, IsDefault, DataSetID, DataSetName, Content, Allow, GroupAndUsers, Orders, LockState)
SELECT N'领用单', 9, 1, DataSetID, DataSetName, N'<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:param name="PrintTrueName"/>
<xsl:template match="/">
<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>15mm</pageleft><pageright>15mm</pageright><pagetop>15mm</pagetop><pagebottom>15mm</pagebottom><doctype>2</doctype></pagesetting>
<style>.title { font-size: 16; font-weight: bold; text-align: center }
.grid { border: 0.2mm solid black; padding: 1mm }</style></head>
<body><xsl:for-each select="NewDataSet/Table">
<text x="0" y="0" width="180mm" height="10mm" class="title">领用单</text>
<text x="0" y="12mm" width="180mm" height="6mm">单号：<xsl:value-of select="UseCommodityID"/>　日期：<xsl:value-of select="translate(substring(DateAndTime, 1, 16), ''T'', '' '')"/>　方式：<xsl:choose><xsl:when test="UseCommodityTypeID = 1">借用　归还日期：<xsl:value-of select="substring(ReturnDate, 1, 10)"/></xsl:when><xsl:otherwise>领用</xsl:otherwise></xsl:choose></text>
<text x="0" y="18mm" width="180mm" height="6mm">领用人：<xsl:value-of select="ToTrueName"/>　经办：<xsl:value-of select="$PrintTrueName"/></text>
<table x="0" y="26mm" width="180mm" class="grid">
<tr height="7mm"><td>商品</td><td width="40mm">仓库</td><td width="25mm">数量</td><td width="20mm">单位</td></tr>
<tr height="7mm"><td><xsl:value-of select="CommodityName"/></td><td><xsl:value-of select="StoreroomName"/></td><td><xsl:value-of select="Amount"/></td><td><xsl:value-of select="UnitName"/></td></tr>
</table>
</xsl:for-each></body></html>
</xsl:template>
</xsl:stylesheet>', 0, N'', 9, 1 FROM DataSet WHERE DataSetName = N'领用单';
INSERT INTO Report (ReportName, Location, IsDefault, DataSetID, DataSetName, Content, Allow, GroupAndUsers, Orders, LockState)
SELECT N'调拨单', 10, 1, DataSetID, DataSetName, N'<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:param name="PrintTrueName"/>
<xsl:template match="/">
<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>15mm</pageleft><pageright>15mm</pageright><pagetop>15mm</pagetop><pagebottom>15mm</pagebottom><doctype>2</doctype></pagesetting>
<style>.title { font-size: 16; font-weight: bold; text-align: center }
.grid { border: 0.2mm solid black; padding: 1mm }</style></head>
<body><xsl:for-each select="NewDataSet/Table">
<text x="0" y="0" width="180mm" height="10mm" class="title">调拨单</text>
<text x="0" y="12mm" width="180mm" height="6mm">单号：<xsl:value-of select="TuneOutID"/>　日期：<xsl:value-of select="translate(substring(DateAndTime, 1, 16), ''T'', '' '')"/></text>
<text x="0" y="18mm" width="180mm" height="6mm">调入仓库：<xsl:value-of select="ToStoreroomName"/>　经办：<xsl:value-of select="$PrintTrueName"/></text>
<table x="0" y="26mm" width="180mm" class="grid">
<tr height="7mm"><td>商品</td><td width="40mm">调出仓库</td><td width="25mm">数量</td></tr>
<tr height="7mm"><td><xsl:value-of select="CommodityName"/></td><td><xsl:value-of select="StoreroomName"/></td><td><xsl:value-of select="Amount"/></td></tr>
</table>
</xsl:for-each></body></html>
</xsl:template>
</xsl:stylesheet>', 0, N'', 10, 1 FROM DataSet WHERE DataSetName = N'调拨单';
INSERT INTO Report (ReportName, Location, IsDefault, DataSetID, DataSetName, Content, Allow, GroupAndUsers, Orders, LockState)
SELECT N'损溢单', 11, 1, DataSetID, DataSetName, N'<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:param name="PrintTrueName"/>
<xsl:template match="/">
<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>15mm</pageleft><pageright>15mm</pageright><pagetop>15mm</pagetop><pagebottom>15mm</pagebottom><doctype>2</doctype></pagesetting>
<style>.title { font-size: 16; font-weight: bold; text-align: center }
.grid { border: 0.2mm solid black; padding: 1mm }</style></head>
<body><xsl:for-each select="NewDataSet/Table">
<text x="0" y="0" width="180mm" height="10mm" class="title">损溢单</text>
<text x="0" y="12mm" width="180mm" height="6mm">单号：<xsl:value-of select="ScrappedID"/>　日期：<xsl:value-of select="translate(substring(DateAndTime, 1, 16), ''T'', '' '')"/>　类型：<xsl:choose><xsl:when test="ScrappedTypeID = 1">丢失</xsl:when><xsl:otherwise>损坏</xsl:otherwise></xsl:choose></text>
<text x="0" y="18mm" width="180mm" height="6mm">经办：<xsl:value-of select="$PrintTrueName"/></text>
<table x="0" y="26mm" width="180mm" class="grid">
<tr height="7mm"><td>商品</td><td width="40mm">仓库</td><td width="25mm">数量</td><td width="20mm">单位</td></tr>
<tr height="7mm"><td><xsl:value-of select="CommodityName"/></td><td><xsl:value-of select="StoreroomName"/></td><td><xsl:value-of select="Amount"/></td><td><xsl:value-of select="UnitName"/></td></tr>
</table>
</xsl:for-each></body></html>
</xsl:template>
</xsl:stylesheet>', 0, N'', 11, 1 FROM DataSet WHERE DataSetName = N'损溢单';
