-- 自定义报表：Content 为报表的 XSL（站点 App_Data/Report/sys_Report_编号.xsl 存在时以文件为准），
-- DataSetID 指向 DataSet 表（DataSetName 随数据集改名，Constraint.UpdateDataSet）；Location 为报表的位置（1 学员、2 班级、3 报班、4 消费单、5 充值单、
-- 6 考勤单、7 出入库单、8 领用单、9 调拨单、10 损溢单）；IsDefault = 1 的为该位置的默认单据报表；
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
INSERT INTO Report (ReportName, Location, IsDefault, DataSetID, DataSetName, Content, Allow, GroupAndUsers, LockState) VALUES (N'消费单', 4, 1, (SELECT MAX(DataSetID) FROM DataSet WHERE DataSetName = N'消费单'), N'消费单', N'<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"><xsl:param name="PrintTrueName"/><xsl:template match="/"><xsl:variable name="b" select="NewDataSet/Table"/>
<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>15mm</pageleft><pageright>15mm</pageright><pagetop>15mm</pagetop><pagebottom>15mm</pagebottom></pagesetting></head><body>
<text x="0" y="0" width="180mm" style="font-size:16;text-align:center"><xsl:choose><xsl:when test="$b/BillTypeID = 0">退货单</xsl:when><xsl:otherwise>消费单</xsl:otherwise></xsl:choose></text>
<text x="0" y="12mm">单号：<xsl:value-of select="$b/BillID"/></text><text x="100mm" y="12mm">日期：<xsl:value-of select="substring($b/DateAndTime, 1, 10)"/></text>
<text x="0" y="19mm">学员：<xsl:value-of select="$b/StudentName"/></text><text x="100mm" y="19mm">经办：<xsl:value-of select="$PrintTrueName"/></text>
<table x="0" y="27mm" width="180mm" maxlines="20" style="border:0.2mm;padding:1mm"><thead><tr><td>项目</td><td width="30mm">数量</td><td width="30mm">单价</td><td width="30mm">金额</td></tr></thead>
<tbody><xsl:for-each select="NewDataSet/Table1"><tr><td><xsl:value-of select="ProductName"/></td><td><xsl:value-of select="Amount"/><xsl:value-of select="UnitName"/></td><td><xsl:value-of select="format-number(UnitPrice, ''0.00'')"/></td><td><xsl:value-of select="format-number(UnitPrice * Amount + Discount, ''0.00'')"/></td></tr></xsl:for-each></tbody>
<tfoot><tr><td>合计</td><td></td><td></td><td><xsl:value-of select="format-number($b/Payables, ''0.00'')"/></td></tr></tfoot></table>
</body></html></xsl:template></xsl:stylesheet>', 0, N'', 1);
-- 充值单：Payment 一行（类型、方式、金额）
INSERT INTO DataSet (DataSetName, ParamName, ParamType, Content, Remark, LockState) VALUES (N'充值单', N'@KeyID', 1, N'Select * from Payment where PaymentID = @KeyID', N'按编号取充值记录', 1);
INSERT INTO Report (ReportName, Location, IsDefault, DataSetID, DataSetName, Content, Allow, GroupAndUsers, LockState) VALUES (N'充值单', 5, 1, (SELECT MAX(DataSetID) FROM DataSet WHERE DataSetName = N'充值单'), N'充值单', N'<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"><xsl:param name="PrintTrueName"/><xsl:template match="/"><xsl:variable name="p" select="NewDataSet/Table"/>
<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>15mm</pageleft><pageright>15mm</pageright><pagetop>15mm</pagetop><pagebottom>15mm</pagebottom></pagesetting></head><body>
<text x="0" y="0" width="180mm" style="font-size:16;text-align:center">充值单</text>
<text x="0" y="12mm">单号：<xsl:value-of select="$p/PaymentID"/></text><text x="100mm" y="12mm">日期：<xsl:value-of select="substring($p/DateAndTime, 1, 10)"/></text>
<text x="0" y="19mm">学员：<xsl:value-of select="$p/StudentName"/></text><text x="100mm" y="19mm">经办：<xsl:value-of select="$PrintTrueName"/></text>
<text x="0" y="26mm">类型：<xsl:value-of select="$p/PaymentTypeName"/></text><text x="100mm" y="26mm">方式：<xsl:value-of select="$p/PayMethodName"/></text>
<text x="0" y="33mm">金额：<xsl:value-of select="format-number($p/PayMoney, ''0.00'')"/></text>
</body></html></xsl:template></xsl:stylesheet>', 0, N'', 1);
-- 考勤单：Attend 一行，学员与班级取自报班 StuClass，上课时间取自课次 LessonTime
INSERT INTO DataSet (DataSetName, ParamName, ParamType, Content, Remark, LockState) VALUES (N'考勤单', N'@KeyID', 1, N'Select Attend.AttendID, Attend.Lessons, Attend.Price, StuClass.StudentName, StuClass.ClassName, LessonTime.StartDate from Attend, StuClass, LessonTime where Attend.StuClassID = StuClass.StuClassID and Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.AttendID = @KeyID', N'按考勤编号取考勤', 1);
INSERT INTO Report (ReportName, Location, IsDefault, DataSetID, DataSetName, Content, Allow, GroupAndUsers, LockState) VALUES (N'考勤单', 6, 1, (SELECT MAX(DataSetID) FROM DataSet WHERE DataSetName = N'考勤单'), N'考勤单', N'<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"><xsl:param name="PrintTrueName"/><xsl:template match="/"><xsl:variable name="a" select="NewDataSet/Table"/>
<html><head><pagesetting><paperkind>A4</paperkind><landscape>false</landscape><pageleft>15mm</pageleft><pageright>15mm</pageright><pagetop>15mm</pagetop><pagebottom>15mm</pagebottom></pagesetting></head><body>
<text x="0" y="0" width="180mm" style="font-size:16;text-align:center">考勤单</text>
<text x="0" y="12mm">单号：<xsl:value-of select="$a/AttendID"/></text><text x="100mm" y="12mm">上课时间：<xsl:value-of select="translate(substring($a/StartDate, 1, 16), ''T'', '' '')"/></text>
<text x="0" y="19mm">学员：<xsl:value-of select="$a/StudentName"/></text><text x="100mm" y="19mm">经办：<xsl:value-of select="$PrintTrueName"/></text>
<text x="0" y="26mm">班级：<xsl:value-of select="$a/ClassName"/></text><text x="100mm" y="26mm">课时：<xsl:value-of select="$a/Lessons"/></text>
<text x="0" y="33mm">金额：<xsl:value-of select="format-number($a/Price, ''0.00'')"/></text>
</body></html></xsl:template></xsl:stylesheet>', 0, N'', 1);
