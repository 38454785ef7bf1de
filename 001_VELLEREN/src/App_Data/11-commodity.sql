-- 11-commodity.sql：仓库管理。商品在仓库之间的调拨（db.TuneOut，TuneOut.cs）与发给员工的领用/借用
-- （db.UseCommodity，UseCommodity.cs、db/UseCommodity.More.cs）；两者都按库存商品行（StoCommodity）记数量。
CREATE TABLE TuneOut (
    TuneOutID int IDENTITY(1,1) PRIMARY KEY,
    StoCommodityID int NOT NULL,
    ToStoCommodityID int NOT NULL,
    DateAndTime datetime NULL,
    Amount int NOT NULL DEFAULT 0,
    Remark nvarchar(500) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL
);
CREATE TABLE UseCommodity (
    UseCommodityID int IDENTITY(1,1) PRIMARY KEY,
    UseCommodityTypeID int NOT NULL DEFAULT 0,
    StoCommodityID int NOT NULL,
    DateAndTime datetime NULL,
    CommodityID int NOT NULL,
    CommodityName nvarchar(100) NULL,
    Amount int NOT NULL DEFAULT 0,
    UnitName nvarchar(20) NULL,
    Remark nvarchar(500) NULL,
    ReturnDate datetime NULL,
    ReturnState int NOT NULL DEFAULT 0,
    ToUserID int NOT NULL DEFAULT 0,
    ToTrueName nvarchar(50) NULL,
    UserID int NOT NULL DEFAULT 0,
    TrueName nvarchar(50) NULL
);
