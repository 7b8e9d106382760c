using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MideRa;
using Xunit;

// The Data Analysis screen in the main window as Program opens it, over the SQL Server stand-in
// (stubs/SqlServer) with src/MideRa/Database.sql and tests/Cim.sql loaded (tests/run.sh).
public class ScreenTests : IDisposable
{
    readonly Form mMain = Program.CreateMainWindow();
    readonly frmDataAnalysis mForm;
    readonly System.Windows.Forms.Timer mTimer = new System.Windows.Forms.Timer { Interval = 50 };
    readonly List<string> mMessages = new List<string>();
    readonly HashSet<Form> mSeen = new HashSet<Form>();
    DialogResult mAnswer = DialogResult.OK;

    public ScreenTests()
    {
        mForm = (frmDataAnalysis)mMain.MdiChildren[0];
        mTimer.Tick += (sender, e) => AnswerMessageBoxes();
        mTimer.Start();
    }

    public void Dispose()
    {
        mTimer.Dispose();
        mMain.Dispose();
    }

    void AnswerMessageBoxes()
    {
        foreach (Form lBox in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
        {
            string lText = (string)lBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lBox);
            if (mSeen.Add(lBox))
                mMessages.Add(lText);
            lBox.DialogResult = mAnswer;
        }
    }

    static void WaitFor(Func<bool> lDone)
    {
        DateTime lEnd = DateTime.Now.AddSeconds(60);
        while (!lDone())
        {
            Assert.True(DateTime.Now < lEnd, "timed out");
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    T Find<T>(string lName) where T : Control
    {
        return (T)mForm.Controls[lName];
    }

    BackgroundWorker Worker
    {
        get { return (BackgroundWorker)typeof(frmDataAnalysis).GetField("backgroundWorker1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mForm); }
    }

    void Open()
    {
        mMain.Show();
        WaitFor(() => Find<Button>("btnGenerate").Enabled);
    }

    void Press(string lReport, string lYear, string lMonth, string lPartner)
    {
        Find<ComboBox>("cmbReport").SelectedValue = lReport;
        Find<ComboBox>("cmbYear").SelectedValue = lYear;
        Find<ComboBox>("cmbMonth").SelectedValue = lMonth;
        Find<ComboBox>("cmbPartner").SelectedValue = lPartner;
        Find<Button>("btnGenerate").PerformClick();
    }

    // chooses as a user does, presses Generate and gives the message that ends the run
    string Generate(string lReport, string lYear, string lMonth, string lPartner)
    {
        int lCount = mMessages.Count;
        Press(lReport, lYear, lMonth, lPartner);
        WaitFor(() => mMessages.Count > lCount && !Worker.IsBusy);
        return mMessages.Last();
    }

    const string mClear = "IF EXISTS(SELECT * FROM [VeltedexSync].sys.objects WHERE Name='AllPartners_ItemLevel') DELETE FROM [VeltedexSync].dbo.AllPartners_ItemLevel";

    static DataRow[] Rows(string lSql)
    {
        return new Lib().ExecuteDataTable(lSql).Select();
    }

    static string[] Values(DataRow lRow, params string[] lColumns)
    {
        return lColumns.Select(c => Convert.ToString(lRow[c])).ToArray();
    }

    [Fact]
    public void StartOpensTheScreenInTheMainWindowWithItsListsFilled()
    {
        Open();
        Assert.Equal("DorreTra", mMain.Text);
        Assert.Same(mMain, mForm.MdiParent);
        Assert.True(mForm.Visible);
        ComboBox lReport = Find<ComboBox>("cmbReport");
        Assert.Equal(new[] { "Item Level", "Customer Level", "Item Level Category Wise" }, lReport.Items.Cast<KeyValuePair<string, string>>().Select(i => i.Value));
        Assert.Equal("itemlevel", lReport.SelectedValue);
        Assert.Equal(new[] { "Select Partner", "Partner One", "Partner Two", "Partner Three" }, Find<ComboBox>("cmbPartner").Items.Cast<DataRowView>().Select(r => r["Name"]));
        ComboBox lMonth = Find<ComboBox>("cmbMonth");
        Assert.Equal(Enumerable.Range(1, 12).Select(m => CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(m)).Concat(new[] { "Select Month" }), lMonth.Items.Cast<KeyValuePair<string, string>>().Select(i => i.Value));
        Assert.Equal("0", lMonth.SelectedValue);
        ComboBox lYear = Find<ComboBox>("cmbYear");
        Assert.Equal(Enumerable.Range(DateTime.Now.Year - 5, 6).Select(y => y + "-" + (y + 1)), lYear.Items.Cast<KeyValuePair<string, string>>().Select(i => i.Value));
        Assert.Equal(DateTime.Now.Year.ToString(), lYear.SelectedValue);
        Assert.Empty(mMessages);

        Find<Button>("btnClose").PerformClick();
        Assert.True(mForm.IsDisposed);
    }

    [Fact]
    public void WithNoServerTheScreenSaysSoLogsItAndCloses()
    {
        ILib lLib = (ILib)typeof(frmDataAnalysis).GetField("lib", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mForm);
        lLib.con.ConnectionString = new System.Data.SqlClient.SqlConnectionStringBuilder(lLib.con.ConnectionString) { DataSource = "127.0.0.1,1", ConnectTimeout = 3 }.ConnectionString;
        string lLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrLog.txt");
        File.Delete(lLog);

        mMain.Show();
        WaitFor(() => mForm.IsDisposed);
        Assert.Equal(new[] { "Database Connection not found !" }, mMessages);
        Assert.Contains("Database Connection not found !", File.ReadAllText(lLog));
        Assert.False(mMain.IsDisposed);
    }

    [Fact]
    public void ItemLevelMakesARowPerTrntypeAndItemOncePerPartnerMonth()
    {
        Open();
        Assert.Equal("Data Generated Successfully.", Generate("itemlevel", "2025", "4", "1001"));
        Assert.Equal("Data Generated Successfully.", Generate("itemlevel", "2025", "4", "1001"));

        DataRow[] lRows = Rows("select * from [VeltedexSync].dbo.AllPartners_ItemLevel where PartnerCode=1001 and Date='01-04-2025' order by Trntype, RopCode");
        Assert.Equal(new[] { "SB R1", "SB R2", "SR R1" }, lRows.Select(r => r["Trntype"] + " " + r["RopCode"]));
        Assert.Equal(new[] { "15", "140", "8", "2", "17.00", "7.14", "14.29", "3", "1", "1", "1" },
            Values(lRows[0], "TotalSaleQty", "NetValue", "TaxAmt", "TotalCust", "TotalOrderQty", "AvgDis%", "GP%", "Invcount", "CancelCount", "CountofApolloCustomers", "CountofTradeCustomers"));
        Assert.Equal(new[] { "0", "0.00", "1" }, Values(lRows[2], "TotalSaleQty", "GP%", "TotalCust"));
    }

    [Fact]
    public void CustomerLevelMakesARowPerTrntypeAndCustomer()
    {
        Open();
        Assert.Equal("Data Generated Successfully.", Generate("custlevel", "2025", "4", "1001"));

        DataRow[] lRows = Rows("select * from [VeltedexSync].dbo.AllPartners_CustLevel where PartnerCode=1001 and Date='01-04-2025' order by Trntype, CustCode");
        Assert.Equal(new[] { "SB C1 Apollo Store", "SB C2 Retail", "SR C2 Retail" }, lRows.Select(r => r["Trntype"] + " " + r["CustCode"] + " " + r["Category"]));
        Assert.Equal(new[] { "35", "2", "9", "10", "150", "20.00", "0" }, Values(lRows[1], "CancledBillAmt", "NoOfOrders", "IssueItems", "OrderItems", "IssueValue", "GP%", "ReturnItem"));
        Assert.Equal(new[] { "10.00", "0", "11.11" }, Values(lRows[0], "Dis%", "CancledBillAmt", "GP%"));
        Assert.Equal(new[] { "0", "1", "10", "0" }, Values(lRows[2], "CancledBillAmt", "ReturnItem", "ReturnValue", "IssueItems"));
    }

    [Fact]
    public void ItemLevelCategoryWiseKeepsEveryTablesFiguresAndMapsRopCodes()
    {
        Open();
        Assert.Equal("Data Generated Successfully.", Generate("itemlevelcat", "2025", "0", "1001"));

        DataRow[] lRows = Rows("select * from [VeltedexSync].dbo.AllPartners_ItemLevelCatWise where PartnerCode=1001 order by Date desc, Trntype, ItemCode");
        Assert.Equal(new[] { "01-04-2025 SB I1 R1", "01-04-2025 SB I2 AR2", "01-04-2025 SR I1 R1", "01-03-2026 SB I1 R1", "01-03-2026 SB I2 AR2", "01-03-2026 SR I1 R1" },
            lRows.Select(r => r["Date"] + " " + r["Trntype"] + " " + r["ItemCode"] + " " + r["RopCode"]));
        string[] lColumns = { "APOLLOSTORE_Qty", "APOLLOSTORE_Value", "APOLLOSTORE_DisAmt", "RETAIL_Qty", "RETAIL_NetAmt", "RETAIL_TaxAmt" };
        Assert.Equal(new[] { "10.00", "80.00", "10.00", "5.00", "50.00", "2.50" }, Values(lRows[0], lColumns));
        Assert.Equal(new[] { "20.00", "160.00", "10.00", "10.00", "50.00", "2.50" }, Values(lRows[3], lColumns));
        Assert.Equal(new[] { "", "", "", "1.00", "10.00", "0.50" }, Values(lRows[2], lColumns));
        Assert.Equal(new[] { "", "", "", "4.00", "100.00", "5.00" }, Values(lRows[1], lColumns));
    }

    [Fact]
    public void TheFilterTakesOnlyTheChosenPartnerMonthAndFinancialYear()
    {
        Open();
        string lMade = "select distinct PartnerCode + ' ' + Date as [Made] from [VeltedexSync].dbo.AllPartners_ItemLevel order by Made";

        new Lib().ExecuteQuery(mClear);
        Assert.Equal("Data Generated Successfully.", Generate("itemlevel", "2025", "0", "1001"));
        Assert.Equal(new[] { "1001 01-03-2026", "1001 01-04-2025" }, Rows(lMade).Select(r => r["Made"]));

        new Lib().ExecuteQuery(mClear);
        Assert.Equal("Data Generated Successfully.", Generate("itemlevel", "2025", "4", "0"));
        Assert.Equal(new[] { "1001 01-04-2025", "1002 01-04-2025" }, Rows(lMade).Select(r => r["Made"]));

        Assert.Equal("No Record Available.", Generate("custlevel", "2025", "7", "0"));
        // the oldest financial year listed, which has no tables
        Assert.Equal("No Record Available.", Generate("itemlevel", (DateTime.Now.Year - 5).ToString(), "0", "1001"));
    }

    [Fact]
    public void ASqlErrorIsLoggedWithItsSqlShownAndClosesTheScreen()
    {
        string lLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrLogGenTable.txt");
        File.Delete(lLog);
        Open();

        Assert.Contains("Unknown column", Generate("itemlevel", "2025", "0", "1003"));
        Assert.Contains("from [VeltedexSync].dbo.cim_1003_2025_05", File.ReadAllText(lLog), StringComparison.OrdinalIgnoreCase);
        WaitFor(() => mForm.IsDisposed);
    }

    static void SignalStandIn(string lSignal)
    {
        Process.Start("pkill", lSignal + " -f SqlServer.dll").WaitForExit();
    }

    [Fact]
    public void CloseWhileGeneratingAsksFirstAndOnlyYesClosesAndStopsIt()
    {
        Open();
        new Lib().ExecuteQuery(mClear);
        // the stand-in paused as the first of two tables starts: the generation waits on the server
        Label lMsg = Find<Label>("lblMsg");
        lMsg.TextChanged += (sender, e) => { if (lMsg.Text.Contains("1001_2025_04")) SignalStandIn("-STOP"); };
        try
        {
            Press("itemlevel", "2025", "4", "0");
            WaitFor(() => lMsg.Text.Contains("1001_2025_04"));

            mAnswer = DialogResult.No;
            Find<Button>("btnClose").PerformClick();
            Assert.Equal(new[] { "Background process is running..\nDo you want to close?" }, mMessages);
            Assert.False(mForm.IsDisposed);

            mAnswer = DialogResult.Yes;
            Find<Button>("btnClose").PerformClick();
            Assert.Equal(2, mMessages.Count);
            Assert.True(mForm.IsDisposed);
        }
        finally
        {
            SignalStandIn("-CONT");
        }
        WaitFor(() => !Worker.IsBusy);
        Assert.Equal(2, mMessages.Count);
        Assert.Empty(Rows("select * from [VeltedexSync].dbo.AllPartners_ItemLevel where PartnerCode=1002"));
    }

    [Fact]
    public void EncryptGivesEachValueItsOwnCipherTextThatDecryptsBack()
    {
        ILib lLib = new Lib();
        string lFirst = lLib.Encrypt("DorreTra");
        string lSecond = lLib.Encrypt("DorreTra");
        Assert.NotEqual(lFirst, lSecond);
        Assert.Equal("DorreTra", lLib.Decrypt(lSecond));
    }
}
