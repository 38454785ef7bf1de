/*
 * Drives the warehouse pages of a running site over HTTP as the admin user, and reads stock
 * straight from the StoCommodity rows with SQL instead of trusting what the pages render. The
 * constructor seeds one category, one provider and two storerooms into the shared database once,
 * then gives each test its own logged-in SiteClient. Helpers carry out the multi-step postbacks
 * that each form needs: NewCommodity creates goods, Batch fills the cascading category, goods and
 * storeroom lists before it adds an item and saves, and Issue does the same for issues and loans.
 * Each test chains these helpers and compares Stock before and after an action or its deletion.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 仓库管理（Commodity/）：商品、入库、出库、领用/借用、调拨、报损、学员积分兑换商品，经 HTTP 在启动的站点上操作，按库存商品行（StoCommodity）核对数量。
    /// </summary>
    public class CommodityTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;
        private readonly SiteClient c;
        /// <summary>
        /// Static, so every instance that xUnit creates shares one lock, and the count check and
        /// the inserts run as one step across those instances.
        /// </summary>
        private static readonly object setupLock = new object();

        public CommodityTests(SiteFixture site)
        {
            this.site = site;
            // The count of storerooms decides whether seeding has already happened, so the four
            // rows are written only once for the shared database, however many tests run.
            lock (setupLock)
            {
                // 分类、供应商与两个仓库在页面第一次读缓存之前写入
                if (Convert.ToInt32(site.Sql("select count(*) from Storeroom")) == 0)
                {
                    // The form posts below always select category 1, provider 1 and user 1, so
                    // they depend on these seed rows.
                    site.Sql("insert into CommodityType (CommodityTypeName, Orders, LockState) values ('文具', 1, 1)");
                    site.Sql("insert into Provider (ProviderName, Orders, LockState) values ('供应商甲', 1, 1)");
                    // Tests name storerooms by these two names only, and the first test expects
                    // exactly two stock rows per goods, one for each storeroom seeded here.
                    site.Sql("insert into Storeroom (StoreroomName, SchoolID, Orders, LockState) values ('甲仓', 1, 1, 1)");
                    site.Sql("insert into Storeroom (StoreroomName, SchoolID, Orders, LockState) values ('乙仓', 1, 2, 1)");
                }
            }
            // A new client for each test instance keeps the login and the last loaded page
            // separate between tests.
            c = new SiteClient(site);
            c.Login("admin", "admin");
        }

        /// <summary>
        /// Turns a seeded storeroom name into its ID, which is needed both as a dropdown value in
        /// form posts and in the SQL of Stock.
        /// </summary>
        private int Storeroom(string name)
        {
            return Convert.ToInt32(site.Sql("select StoreroomID from Storeroom where StoreroomName = '" + name + "'"));
        }

        /// <summary>
        /// Every stock assertion goes through this, reading the Amount of the single row for the
        /// pair of goods and storeroom.
        /// </summary>
        private int Stock(int commodityID, string storeroom)
        {
            return Convert.ToInt32(site.Sql("select Amount from StoCommodity where CommodityID = " + commodityID + " and StoreroomID = " + Storeroom(storeroom)));
        }

        /// <summary>
        /// Finds the input tag whose name attribute matches, in the last response, then takes its
        /// quoted value attribute. If either match fails, Groups[1].Value is an empty string, so a
        /// missing field returns "" and does not throw.
        /// </summary>
        private string Value(string name)
        {
            string input = Regex.Match(c.Body, "<input[^>]*name=\"" + name + "\"[^>]*>").Value;
            return Regex.Match(input, "value=\"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>
        /// 以商品页新建一个商品，返回它的编号
        /// </summary>
        private int NewCommodity(string name)
        {
            // Post takes no URL, so it acts on the page loaded by the Get just before it.
            c.Get("Commodity/PostCommodity.aspx");
            // The warning amount is the whole number 0, because a fractional value is refused, as
            // the last validation test shows.
            c.Post(new Dictionary<string, string> { { "tbxCommodityName", name }, { "ddlCommodityType", "1" }, { "ddlUnit", "个" }, { "tbxPurchasePrice", "1.5" }, { "tbxUnitPrice", "2" },
                { "tbxWarnAmount", "0" }, { "ddlAllowPoints", "0" }, { "tbxPoints", "0" }, { "ddlLockState", "1" }, { "tbxBarcode", "" }, { "btnAdd", "保 存" } });
            // The save response does not report the new ID, so it is read back by name.
            return Convert.ToInt32(site.Sql("select CommodityID from Commodity where CommodityName = '" + name + "'"));
        }

        /// <summary>
        /// 以入库（PostInBatch）或出库（StockOutput）页录一张单：选分类、商品、仓库，添加一项后保存，返回单号
        /// </summary>
        private string Batch(string page, int commodityID, string storeroom, int amount, Action beforeSave = null)
        {
            // Dropdown values are posted as strings, so both IDs are converted once here.
            string id = commodityID.ToString(), room = Storeroom(storeroom).ToString();
            c.Get("Commodity/" + page);
            // Each dropdown change is sent as its own postback, in order: category, then goods.
            // ASP.NET event validation only accepts option values that the server has rendered, so
            // the next post needs the list that this step fills.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCommodityType" }, { "ddlCommodityType", "1" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCommodity" }, { "ddlCommodityType", "1" }, { "ddlCommodity", id } });
            // An empty __EVENTTARGET makes the btnAddItem click the event that fires, and this
            // adds one item line to the unsaved batch.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "ddlCommodityType", "1" }, { "ddlCommodity", id }, { "ddlStoreroom", room }, { "tbxPurchasePrice", "1.5" }, { "tbxAmount", amount.ToString() }, { "btnAddItem", "添 加" } });
            // The number is read from the form before saving. In the number-clash test the batch
            // is actually saved under a later number, so the returned value may not match the
            // stored one.
            string batchID = Value("tbxBatchID");
            // The hook runs between reading the number and saving, which lets a test put another
            // save into that gap.
            if (beforeSave != null) beforeSave();
            // The save posts only the header fields, because the item line already lives in the
            // page's state from the add step.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "tbxBatchID", batchID }, { "ddlProvider", "1" }, { "ddlUser", "1" }, { "tbxRemark", "" }, { "btnPost", "保 存" } });
            return batchID;
        }

        /// <summary>
        /// 以领用页登记一次领用（loan 为 true 时为须归还的借用）
        /// </summary>
        private void Issue(int commodityID, string storeroom, int amount, bool loan)
        {
            string id = commodityID.ToString(), room = Storeroom(storeroom).ToString();
            c.Get("Commodity/PostUseCommodity.aspx");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCommodityType" }, { "ddlCommodityType", "1" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCommodity" }, { "ddlCommodityType", "1" }, { "ddlCommodity", id } });
            Dictionary<string, string> f = new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "ddlCommodityType", "1" }, { "ddlCommodity", id }, { "ddlStoreroom", room }, { "tbxAmount", amount.ToString() },
                { "ddlToUser", "1" }, { "ddlUser", "1" }, { "tbxRemark", "" }, { "btnPost", "保 存" } };
            // A loan needs two extra steps: the checkbox postback and a return date.
            if (loan)
            {
                // Ticking the checkbox is posted as its own event first, so the page can react to
                // it before the final save.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "cbxIsReturn" }, { "ddlCommodityType", "1" }, { "ddlCommodity", id }, { "ddlStoreroom", room }, { "cbxIsReturn", "on" } });
                f["cbxIsReturn"] = "on";
                f["tbxReturnDate"] = "2026-12-31";
            }
            c.Post(f);
            // Every caller checks here that the save redirected to the issue list; a refused save
            // stays on the form and fails this assertion.
            Assert.EndsWith("/Commodity/UseCommodity.aspx", c.Url);
        }

        [Fact]
        public void New_goods_get_a_stock_row_in_every_storeroom_and_show_in_the_stock_list()
        {
            int id = NewCommodity("橡皮");
            // Creating goods adds one stock row for each storeroom, two with the seed data, and
            // the Commodity row records that same count in StoreCount.
            Assert.Equal(2, Convert.ToInt32(site.Sql("select count(*) from StoCommodity where CommodityID = " + id)));
            Assert.Equal(2, Convert.ToInt32(site.Sql("select StoreCount from Commodity where CommodityID = " + id)));

            c.Get("Commodity/StoCommodity.aspx?CommodityID=" + id);
            Assert.Contains("橡皮", c.Body);
            Assert.Contains("乙仓", c.Body);
        }

        [Fact]
        public void Stock_in_raises_the_storeroom_stock_and_deleting_the_batch_takes_it_back()
        {
            int id = NewCommodity("铅笔");
            string batchID = Batch("PostInBatch.aspx", id, "甲仓", 10);
            Assert.EndsWith("/Commodity/InBatch.aspx", c.Url);
            Assert.Contains(batchID, c.Body);
            // The ten units land only in the chosen storeroom, and Commodity.Amount holds the
            // total across storerooms.
            Assert.Equal(10, Stock(id, "甲仓"));
            Assert.Equal(0, Stock(id, "乙仓"));
            Assert.Equal(10, Convert.ToInt32(site.Sql("select Amount from Commodity where CommodityID = " + id)));
            // A stock-in batch is stored with BatchTypeID 1; the stock-out test checks 0 for the
            // other kind.
            Assert.Equal(1, Convert.ToInt32(site.Sql("select BatchTypeID from Batch where BatchID = " + batchID)));

            // 按单号查出这一张，以列表的删除按钮（回发 Delete$行号）删除
            c.Get("Commodity/InBatch.aspx?BatchID=" + batchID);
            // The list is filtered to this one batch number, so Delete$0, the first row, is this
            // batch.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });
            Assert.Equal(0, Convert.ToInt32(site.Sql("select count(*) from Batch where BatchID = " + batchID)));
            // Deleting the batch also takes back its quantity: 10 returns to 0.
            Assert.Equal(0, Stock(id, "甲仓"));
        }

        [Fact]
        public void Stock_in_form_saved_after_another_form_took_its_number_is_saved_under_the_next()
        {
            int id = NewCommodity("橡皮");
            // 两张入库单同时打开，显示同一单号；后存的一张以保存时的下一个单号存下
            Batch("PostInBatch.aspx", id, "甲仓", 1, () =>
            {
                // The first form's page is saved aside, a complete second batch is saved, and then
                // the client is put back so the first form saves from its own stale page, which
                // still shows the number the second batch has now taken.
                string body = c.Body, url = c.Url;
                Batch("PostInBatch.aspx", id, "甲仓", 2);
                c.Body = body;
                c.Url = url;
            });
            Assert.EndsWith("/Commodity/InBatch.aspx", c.Url);
            // Both batches kept their stock: 1 + 2 = 3. Neither save overwrote or lost the other.
            Assert.Equal(3, Stock(id, "甲仓"));
        }

        [Fact]
        public void A_stock_in_batch_of_two_items_shows_once_in_the_batch_list()
        {
            int id = NewCommodity("尺子");
            Batch("PostInBatch.aspx", id, "甲仓", 2);
            string batchID = Batch("PostInBatch.aspx", id, "甲仓", 4);
            // 这张单排在最前，再添一项（乙仓）：列表按单去重（select distinct），分页编号须在去重之后，否则它占两行、挤掉末行
            site.Sql("update Batch set DateAndTime = '" + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + " 00:00:00' where BatchID = " + batchID);
            // Copies the batch's item onto the 乙仓 stock row with amount 1, so the batch now has
            // two item lines.
            site.Sql("insert into BatchItem (BatchID, CommodityID, CommodityName, StoCommodityID, UnitName, PurchasePrice, Amount) select BatchID, CommodityID, CommodityName, " +
                "(select StoCommodityID from StoCommodity where CommodityID = " + id + " and StoreroomID = " + Storeroom("乙仓") + "), UnitName, PurchasePrice, 1 from BatchItem where BatchID = " + batchID);
            c.Get("Commodity/InBatch.aspx");
            // The batch's edit link must appear exactly once, even though the batch has two items.
            Assert.Single(Regex.Matches(c.Body, "PostInBatch.aspx\\?BatchID=" + batchID + "\""));
        }

        [Fact]
        public void Stock_out_lowers_the_stock()
        {
            int id = NewCommodity("钢笔");
            Batch("PostInBatch.aspx", id, "甲仓", 10);
            string batchID = Batch("StockOutput.aspx", id, "甲仓", 3);
            Assert.EndsWith("/Commodity/OutBatch.aspx", c.Url);
            // A stock-out batch is stored with BatchTypeID 0.
            Assert.Equal(0, Convert.ToInt32(site.Sql("select BatchTypeID from Batch where BatchID = " + batchID)));
            // 10 in minus 3 out leaves 7.
            Assert.Equal(7, Stock(id, "甲仓"));
        }

        [Fact]
        public void Stock_in_out_and_scrapped_lists_offer_the_print_of_each_entry()
        {
            int id = NewCommodity("订书机");
            // 列表页注册了打印确认（出入库单、损溢单的默认报表），每行的“打印”以单号调用它
            Assert.Contains("__mt_PrintConfirm(" + Batch("PostInBatch.aspx", id, "甲仓", 5) + ");", c.Body);
            Assert.Contains("__mt_PrintConfirm(" + Batch("StockOutput.aspx", id, "甲仓", 1) + ");", c.Body);
            // The scrapped row is copied from the stock row by SQL, so only the list is tested and
            // the stock is left unchanged.
            site.Sql("insert into Scrapped (StoCommodityID, CommodityID, CommodityName, Amount, UserID, TrueName, DateAndTime) select StoCommodityID, CommodityID, CommodityName, 1, 1, '系统管理员', '"
                + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' from StoCommodity where CommodityID = " + id + " and StoreroomID = " + Storeroom("甲仓"));
            // Get returns the response body, which is searched for the print call of the newest
            // scrapped row.
            Assert.Contains("__mt_PrintConfirm(" + site.Sql("select max(ScrappedID) from Scrapped") + ");", c.Get("Commodity/Scrapped.aspx"));
        }

        [Fact]
        public void Issue_lowers_the_stock_and_a_returned_loan_gives_it_back()
        {
            int id = NewCommodity("订书机");
            Batch("PostInBatch.aspx", id, "甲仓", 10);
            Issue(id, "甲仓", 2, false);
            // An ordinary issue of 2 takes 10 down to 8, and the loan of 1 below takes it to 7.
            Assert.Equal(8, Stock(id, "甲仓"));
            Issue(id, "甲仓", 1, true);
            Assert.Equal(7, Stock(id, "甲仓"));
            Assert.Contains("借用(未归还)", c.Body);

            // 修改借用为已归还
            long loan = Convert.ToInt64(site.Sql("select max(UseCommodityID) from UseCommodity where CommodityID = " + id));
            c.Get("Commodity/PostUseCommodity.aspx?UseCommodityID=" + loan);
            // The edit form is filled with the amount that was lent.
            Assert.Equal("1", Value("tbxAmount2"));
            // ReturnState 1 marks the loan as returned.
            c.Post(new Dictionary<string, string> { { "tbxAmount2", "1" }, { "ddlReturnState", "1" }, { "ddlToUser", "1" }, { "ddlUser", "1" }, { "tbxRemark", "已还" }, { "btnPost", "保 存" } });
            Assert.Equal(1, Convert.ToInt32(site.Sql("select ReturnState from UseCommodity where UseCommodityID = " + loan)));
            // The returned unit goes back to stock: 7 + 1 = 8.
            Assert.Equal(8, Stock(id, "甲仓"));
        }

        [Fact]
        public void Transfer_moves_stock_and_deleting_it_moves_it_back()
        {
            int id = NewCommodity("尺子");
            Batch("PostInBatch.aspx", id, "甲仓", 10);
            // The transfer form is opened per stock row, so the source row's StoCommodityID is
            // needed for both the link check and the URL.
            string sto = site.Sql("select StoCommodityID from StoCommodity where CommodityID = " + id + " and StoreroomID = " + Storeroom("甲仓")).ToString();

            c.Get("Commodity/TuneOut.aspx?CommodityID=" + id);
            Assert.Contains("PostTuneOut.aspx?StoCommodityID=" + sto, c.Body);
            c.Get("Commodity/PostTuneOut.aspx?StoCommodityID=" + sto);
            // Moves 4 units from 甲仓 to the 乙仓 storeroom ID posted here.
            c.Post(new Dictionary<string, string> { { "ddlStoreroom", Storeroom("乙仓").ToString() }, { "tbxAmount", "4" }, { "ddlUser", "1" }, { "tbxRemark", "搬走" }, { "btnPost", "保 存" } });
            Assert.EndsWith("/Commodity/TuneOutList.aspx", c.Url);
            // The source drops from 10 to 6 and the target rises from 0 to 4.
            Assert.Equal(6, Stock(id, "甲仓"));
            Assert.Equal(4, Stock(id, "乙仓"));

            // 修改页带出原来的经手人与备注
            c.Get("Commodity/PostTuneOut.aspx?TuneOutID=" + site.Sql("select max(TuneOutID) from TuneOut"));
            Assert.Contains("搬走</textarea>", c.Body);
            // Allows any run of options before it, and requires that the option with value 1 in
            // ddlUser is the selected one.
            Assert.Matches("name=\"ddlUser\"[^>]*>\\s*(<option[^>]*>[^<]*</option>\\s*)*<option selected=\"selected\" value=\"1\">", c.Body);

            c.Get("Commodity/TuneOutList.aspx?CommodityID=" + id);
            Assert.Contains("尺子", c.Body);
            // Filtered to this goods, the first row is the one transfer, and deleting it restores
            // 10 and 0.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });
            Assert.Equal(10, Stock(id, "甲仓"));
            Assert.Equal(0, Stock(id, "乙仓"));
        }

        [Fact]
        public void Scrapped_goods_leave_the_stock()
        {
            int id = NewCommodity("胶水");
            Batch("PostInBatch.aspx", id, "乙仓", 5);
            c.Get("Commodity/PostScrapped.aspx");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCommodityType" }, { "ddlCommodityType", "1" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCommodity" }, { "ddlCommodityType", "1" }, { "ddlCommodity", id.ToString() } });
            // Posts the scrapped type together with the item fields in a single save, with no
            // separate add step.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "cblScrappedTypeID", "0" }, { "ddlCommodityType", "1" }, { "ddlCommodity", id.ToString() }, { "ddlStoreroom", Storeroom("乙仓").ToString() },
                { "tbxAmount", "2" }, { "ddlUser", "1" }, { "tbxRemark", "坏了" }, { "tbxBarcode", "" }, { "btnPost", "保 存" } });
            Assert.EndsWith("/Commodity/Scrapped.aspx", c.Url);
            Assert.Contains("坏了", c.Body);
            // 5 in minus 2 scrapped leaves 3.
            Assert.Equal(3, Stock(id, "乙仓"));
        }

        [Fact]
        public void Amounts_that_are_not_whole_numbers_are_refused_with_a_message()
        {
            // 商品的库存警示数
            c.Get("Commodity/PostCommodity.aspx");
            // Everything matches NewCommodity except the warning amount of 1.5.
            c.Post(new Dictionary<string, string> { { "tbxCommodityName", "半个橡皮" }, { "ddlCommodityType", "1" }, { "ddlUnit", "个" }, { "tbxPurchasePrice", "1.5" }, { "tbxUnitPrice", "2" },
                { "tbxWarnAmount", "1.5" }, { "ddlAllowPoints", "0" }, { "tbxPoints", "0" }, { "ddlLockState", "1" }, { "tbxBarcode", "" }, { "btnAdd", "保 存" } });
            Assert.Contains("请输入库存警示数", c.Body);
            // The count comes back here as a long, so it is compared with 0L.
            Assert.Equal(0L, site.Sql("select count(*) from Commodity where CommodityName = '半个橡皮'"));

            // 报损的数量
            int id = NewCommodity("胶棒");
            Batch("PostInBatch.aspx", id, "乙仓", 5);
            c.Get("Commodity/PostScrapped.aspx");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCommodityType" }, { "ddlCommodityType", "1" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCommodity" }, { "ddlCommodityType", "1" }, { "ddlCommodity", id.ToString() } });
            // The scrapped quantity 1.5 is refused, and the stock stays at 5.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "cblScrappedTypeID", "0" }, { "ddlCommodityType", "1" }, { "ddlCommodity", id.ToString() }, { "ddlStoreroom", Storeroom("乙仓").ToString() },
                { "tbxAmount", "1.5" }, { "ddlUser", "1" }, { "tbxRemark", "" }, { "tbxBarcode", "" }, { "btnPost", "保 存" } });
            Assert.Contains("请输入数量", c.Body);
            Assert.Equal(5, Stock(id, "乙仓"));

            // 修改领用的数量
            Issue(id, "乙仓", 2, false);
            c.Get("Commodity/PostUseCommodity.aspx?UseCommodityID=" + site.Sql("select max(UseCommodityID) from UseCommodity where CommodityID = " + id));
            // The edit posts 1.5 as the new amount; the refusal keeps both the record and the
            // stock unchanged.
            c.Post(new Dictionary<string, string> { { "tbxAmount2", "1.5" }, { "ddlToUser", "1" }, { "ddlUser", "1" }, { "tbxRemark", "" }, { "btnPost", "保 存" } });
            Assert.Contains("请输入数量", c.Body);
            Assert.Equal(3, Stock(id, "乙仓"));
        }

        [Fact]
        public void Goods_sold_at_the_desk_leave_the_chosen_storeroom()
        {
            int id = NewCommodity("练习本");
            Batch("PostInBatch.aspx", id, "甲仓", 10);
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, DateAndTime) values ('买本子', 1, '总校', '2026-12-01')");
            // The student inserted just before has the largest ID.
            string sid = site.Sql("select max(StudentID) from Student").ToString();

            // 收费页选“商品”分类、商品与仓库，增加一项后现金付清
            c.Get("Register/PostSellBill.aspx?StudentID=" + sid);
            // One dictionary is reused for every postback, so each step resends all earlier
            // fields. The bill number is read from the page that was just loaded.
            Dictionary<string, string> f = new Dictionary<string, string> { { "ddlPostSchool", "1" }, { "ddlPayMethod", "1" }, { "ddlUser", "1" }, { "ddlDiscount", "10" }, { "ddlDiscountDecimal", "0" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxBillID", Value("tbxBillID") }, { "ddlProductType", "8$1" }, { "__EVENTTARGET", "ddlProductType" } };
            c.Post(f);
            f["ddlProduct"] = id.ToString();
            f["__EVENTTARGET"] = "ddlProduct";
            c.Post(f);
            f["__EVENTTARGET"] = "";
            f["ddlStoreroom"] = Storeroom("甲仓").ToString();
            f["tbxAmount"] = "3";
            f["tbxUnitPrice"] = "2.00";
            // The button is added to a copy only, so later posts do not repeat the add click.
            c.Post(new Dictionary<string, string>(f) { { "btnAddItem", "增 加" } });
            f["tbxThenPaid"] = "6.00";
            // 3 units at 2.00 make 6.00, paid in full with this post.
            c.Post(new Dictionary<string, string>(f) { { "btnPost", "确定支付" } });
            Assert.Equal(3, Convert.ToInt32(site.Sql("select Amount from BillItem where ProductType = 8 and ProductID = " + id)));
            // The sale is taken from the chosen storeroom: 10 - 3 = 7.
            Assert.Equal(7, Stock(id, "甲仓"));
        }

        [Fact]
        public void Goods_added_to_a_bill_edited_on_the_phone_leave_the_chosen_storeroom()
        {
            // 手机账单列表（Mobile/Finance/Bills）的“编辑”改单，增加一项仓库商品（曾因改单的明细表没有手机收费页填的 StoCommodityID 列而出错）
            int id = NewCommodity("手机改单本");
            Batch("PostInBatch.aspx", id, "甲仓", 10);
            // Fixed IDs let the bill and the URLs below refer to this student and bill without
            // looking them up.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, DateAndTime, AvailableMoney) values (2269001, '手机改单生', 1, '总校', '2026-12-01', 20)");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PayMethodID, PayMethodName, PostSchoolID, PostSchoolName, UserID, TrueName) values (22690010000001, 2269001, '手机改单生', '2026-12-01', 1, '现金', 1, '总校', 1, '系统管理员')");
            c.Get("Mobile/Finance/PostSellBill.aspx?BillID=22690010000001&StudentID=2269001");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProductType" }, { "ddlProductType", "8$1" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProduct" }, { "ddlProductType", "8$1" }, { "ddlProduct", id.ToString() } });
            // 2 units at 2.00, so the 4 paid at save covers the added item.
            c.Post(new Dictionary<string, string> { { "ddlProductType", "8$1" }, { "ddlProduct", id.ToString() }, { "ddlStoreroom", Storeroom("甲仓").ToString() }, { "tbxAmount", "2" }, { "tbxUnitPrice", "2.00" }, { "btnAddItem", "增 加" } });
            c.Post(new Dictionary<string, string> { { "tbxDateAndTime", "2026-12-01 10:00:00" }, { "tbxFavourable", "0" }, { "tbxPayed", "4" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            Assert.Equal(2, Convert.ToInt32(site.Sql("select Amount from BillItem where BillID = 22690010000001 and ProductType = 8 and ProductID = " + id)));
            // 10 - 2 = 8 in the chosen storeroom.
            Assert.Equal(8, Stock(id, "甲仓"));
        }

        [Fact]
        public void Goods_on_a_bill_are_marked_handed_out_and_back()
        {
            int id = NewCommodity("发货本");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, DateAndTime) values (21440001, '领货生', 1, '总校', '2026-12-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName) values (21440001, 21440001, '领货生', '2026-12-01', 2, 2, 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitName) values (21440001, " + id + ", '发货本', 8, 2, 1, '个')");

            // 已购项目中商品的“未发”按钮改为已发（曾把状态写成产品类型 8，按钮变空、不能再退货），再点回到未发
            c.Get("Register/StuProduct.aspx?StudentID=21440001");
            // GridView1$ctl02 names the first data row of the grid, here the single bill item, and
            // the state link in that row is clicked.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$lbnState" } });
            Assert.Contains(">已发</a>", c.Body);
            // After the click the item's ServiceState is 1.
            Assert.Equal(1, Convert.ToInt32(site.Sql("select ServiceState from BillItem where BillID = 21440001")));
            // The same link clicked again switches the item back.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$lbnState" } });
            Assert.Contains(">未发</a>", c.Body);
        }

        [Fact]
        public void Points_exchanged_at_the_finance_desk_take_points_and_stock_and_deleting_gives_them_back()
        {
            int id = NewCommodity("书签");
            // The goods is made exchangeable for 10 points per unit.
            site.Sql("update Commodity set AllowPoints = 1, Points = 10 where CommodityID = " + id);
            Batch("PostInBatch.aspx", id, "甲仓", 5);
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, DateAndTime, Points) values ('换书签', 1, '总校', '2026-12-01', 50)");
            string sid = site.Sql("select max(StudentID) from Student").ToString();

            c.Get("Finance/PointsExchange.aspx?StudentID=" + sid);
            // Picking the goods posts back with no storeroom chosen yet. The storeroom is set in
            // the next post, together with the exchange.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCommodity" }, { "ddlCommodity", id.ToString() }, { "ddlStoreroom", "0" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "ddlCommodity", id.ToString() }, { "ddlStoreroom", Storeroom("甲仓").ToString() }, { "tbxAmount", "2" }, { "btnPost", "兑 换" } });
            // 2 units at 10 points take the student's 50 down to 30, and stock goes from 5 to 3.
            Assert.Equal(30, Convert.ToInt32(site.Sql("select Points from Student where StudentID = " + sid)));
            Assert.Equal(3, Stock(id, "甲仓"));
            Assert.Contains("书签", c.Body);

            // Deleting the exchange restores both the points and the stock.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });
            Assert.Equal(50, Convert.ToInt32(site.Sql("select Points from Student where StudentID = " + sid)));
            Assert.Equal(5, Stock(id, "甲仓"));
        }

        [Fact]
        public void Goods_of_a_locked_category_show_it_as_disabled_and_it_is_offered_no_more()
        {
            c.Get("Commodity/CommodityType.aspx");
            c.Post(new Dictionary<string, string> { { "tbxCommodityTypeName", "停用类" }, { "btnAdd", "新 增" } });
            string type = site.Sql("select CommodityTypeID from CommodityType where CommodityTypeName = '停用类'").ToString();
            site.Sql("insert into Commodity (CommodityName, CommodityTypeID, CommodityTypeName, UnitName, Orders, LockState) values ('旧教材', " + type + ", '停用类', '本', 99, 1)");

            // 在分类页把它（排在最后的一行）改为锁定
            string row = (Convert.ToInt32(site.Sql("select count(*) from CommodityType where LockState = 1")) - 1).ToString();
            // Grid rows are named from ctl02 onward, so the row index plus 2, padded to two
            // digits, gives the control prefix.
            string ctl = "GridView1$ctl" + (int.Parse(row) + 2).ToString("00") + "$";
            // Edit$row puts that row into edit mode, and the next post submits the row's edit
            // controls.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$" + row } });
            // ctl00 is posted as the event target, with the name kept in ctl03 and the lock state
            // set to 0.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", ctl + "ctl00" }, { ctl + "ctl03", "停用类" }, { ctl + "ddlLockState", "0" } });
            Assert.Equal(0, Convert.ToInt32(site.Sql("select LockState from CommodityType where CommodityTypeID = " + type)));

            c.Get("Commodity/Commodity.aspx?CommodityTypeID=" + type);
            // Goods in the locked category show its name with the disabled title.
            Assert.Matches("title=\"已禁用的商品分类\"[^>]*>停用类<", c.Body);
            c.Get("Commodity/PostCommodity.aspx");
            // The new-goods form no longer lists the locked category.
            Assert.DoesNotContain("停用类", c.Body);
        }
    }
}
