/*
 * Builds three consolidated report tables from per-partner monthly source tables. Each source
 * table lives in the database named by mRepDbName, has a name starting with CIM_, and ends in a
 * four-digit year, an underscore and a two-digit month. The load handler checks the connection and
 * fills the report, partner, month and year lists. The Generate button starts the background
 * worker, whose DoWork picks one of three generators by the selected report key. Each generator
 * lists the matching source tables and creates its target table from the first one if the target
 * is missing. It then replaces, table by table, that partner's rows for that month, reporting
 * progress and checking for cancellation between tables. The generators read the combo boxes and
 * write to labels and the form directly from the worker thread, and each one restores the controls
 * and the form size in its finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace MideRa
{
    public partial class frmDataAnalysis : Form
    {
        /// <summary>
        /// Created in the constructor. Every database step goes through it: the connection check in
        /// Load, the partner query, each generator's ExecuteDataTable and ExecuteQuery calls, and
        /// both error-log writers.
        /// </summary>
        ILib lib;

        /// <summary>
        /// Bracketed database name placed before every report-table reference, so source and target
        /// tables are reached by three-part names in that database. AP_Partner and AP_ItemMap are
        /// written without it, so they resolve in the connection's current database. The name holds
        /// no underscore, which the table-name split in the generators relies on.
        /// </summary>
        string mRepDbName = "[VeltedexSync]";

        public frmDataAnalysis()
        {
            // Creates the designer controls and wires their events, so it must run before any
            // member touches a control.
            InitializeComponent();
            lib = new Lib();
        }

        /// <summary>
        /// Runs once when the form is shown. It sizes and centres the form and checks the database
        /// connection. It then binds all four selection lists and only afterwards enables Generate.
        /// </summary>
        private void frmDataAnalysis_Load(object sender, EventArgs e)
        {
            try
            {
                // Compact size used while idle. Each generator switches to a height of 245 while
                // it runs and comes back to these values in its finally block.
                this.Height = 199;
                this.Width = 532;
                btnGenerate.Enabled = false;

                this.BackColor = Color.FromName("Moccasin");
                // Centres the form over its MDI parent by offsetting half of each size difference,
                // so MdiParent must be set before the form loads. If it is null, the resulting
                // exception is caught below and only logged. Example: a parent at X 100 with width
                // 1000 and this width of 532 gives X = 100 + 500 - 266 = 334.
                this.Location = new Point(this.MdiParent.Location.X + this.MdiParent.Width / 2 - this.Width / 2, this.MdiParent.Location.Y + this.MdiParent.Height / 2 - this.Height / 2);
                this.StartPosition = FormStartPosition.CenterScreen;
                // After a successful Connect the connection in lib.con is closed again, so the
                // check leaves nothing open. On failure the message is shown, logged and the form
                // is closed.
                if (!lib.Connect())
                {
                    MessageBox.Show("Database Connection not found !", "DorreTra");
                    lib.WriteErroLog("Database Connection not found !", "");
                    this.Close();
                }
                else
                    lib.con.Close();

            }
            catch (Exception ex)
            {
                lib.WriteErroLog(ex);
            }

            // The binding steps below run after the try block whether or not the connection check
            // passed.
            lblMsg.Visible = false;
                        
            BindReport();
            BindPartner();
            BindMonth();
            BindYear();
            lblMsg.Text = "";
            // Generate is enabled only after all four lists are bound, because DoWork and the
            // generators read SelectedValue or SelectedIndex from each of them.
            btnGenerate.Enabled = true;            
        }
            
        private void btnGenerate_Click(object sender, EventArgs e)
        {
            // Turns off the cross-thread access check for controls. DoWork runs on a worker thread
            // and sets label text, visibility, the button state, the cursor and the form size
            // directly; with the check on, the debugger would raise an exception on those
            // accesses.
            Control.CheckForIllegalCrossThreadCalls = false;
            // RunWorkerAsync throws if the worker is already busy. DoWork disables the Generate
            // button as its first UI step to keep the button from starting a second run.
            backgroundWorker1.RunWorkerAsync();           
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // While a generation runs, the user must confirm before the form closes. Answering No
            // leaves both the worker and the form running.
            if (backgroundWorker1.IsBusy)
            {
                DialogResult dr = MessageBox.Show("Background process is running..\nDo you want to close?", "DorreTra", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                if (dr == DialogResult.Yes)
                {
                    // CancelAsync only sets CancellationPending. The generators test it before
                    // each source table and again before the success message, so queries already
                    // sent for the current table still complete.
                    backgroundWorker1.CancelAsync();
                    this.Close();
                }

            }
            else
            {
                this.Close();
            }
            
        }

        /// <summary>
        /// Wired to the year list's SelectedIndexChanged in the designer. The body is empty, so a
        /// change of year matters only when a generator later reads cmbYear.
        /// </summary>
        private void cmbFinYear_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The keys here are the values DoWork compares after lowercasing. Renaming a key means
        /// changing that comparison as well, or DoWork falls through to its branch that only resets
        /// the UI. The item-level report is preselected.
        /// </summary>
        private void BindReport()
        {
            var dict = new Dictionary<string, string>();
            dict.Add("itemlevel", "Item Level");
            dict.Add("custlevel", "Customer Level");
            dict.Add("itemlevelcat", "Item Level Category Wise");
            cmbReport.DataSource = new BindingSource(dict, null);
            cmbReport.DisplayMember = "value";
            cmbReport.ValueMember = "key";
            cmbReport.SelectedValue = "itemlevel";
        }

        /// <summary>
        /// Loads partners from AP_Partner and places a placeholder row with code "0" at index 0.
        /// The generators treat SelectedIndex &gt; 0 as a chosen partner. If the query fails, the
        /// error is logged and the list stays unbound, so SelectedIndex is -1 and no partner filter
        /// is applied.
        /// </summary>
        private void BindPartner()
        {
            DataTable dt = new DataTable();
            try
            {
                dt = lib.ExecuteDataTable("select Code,ShortName as [Name] from AP_Partner");

                DataRow dtrow = dt.NewRow();
                dtrow["Code"] = "0";
                dtrow["Name"] = "Select Partner";
                dt.Rows.InsertAt(dtrow, 0);

                cmbPartner.DataSource = dt;
                cmbPartner.DisplayMember = "Name";
                cmbPartner.ValueMember = "Code";
                cmbPartner.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                lib.WriteErroLog(ex);
            }
        }

        /// <summary>
        /// Keys are the unpadded month numbers "1" to "12", shown with the current culture's month
        /// names. The "0" placeholder is added after the months and preselected. The generators pad
        /// keys below 10 with a leading zero to match the last two characters of table names, for
        /// example "5" becomes "05", and they skip the month filter entirely for "0".
        /// </summary>
        private void BindMonth()
        {
            var dict = new Dictionary<string, string>();
            for (int i = 1; i <= 12; i++)
            {
                dict.Add(i.ToString(), CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i));
            }
            dict.Add("0", "Select Month");
            cmbMonth.DataSource = new BindingSource(dict, null);
            cmbMonth.DisplayMember = "value";
            cmbMonth.ValueMember = "key";
            cmbMonth.SelectedValue = "0";
        }

        /// <summary>
        /// Lists six financial years, from five years before the current calendar year up to the
        /// current one. Each key is the starting year and each display shows "start-end". For
        /// example, in 2024 the list runs from key 2019 shown as "2019-2020" to key 2024 shown as
        /// "2024-2025". FindString matches display prefixes, so the entry starting with the current
        /// year is preselected.
        /// </summary>
        private void BindYear()
        {
            var dict = new Dictionary<string, string>();
            for (int i = DateTime.Now.Year - 5; i <= DateTime.Now.Year; i++)
            {
                dict.Add(i.ToString(), i.ToString() + "-" + (i + 1).ToString());
            }
            cmbYear.DataSource = new BindingSource(dict, null);
            cmbYear.DisplayMember = "value";
            cmbYear.ValueMember = "key";
            cmbYear.SelectedIndex = cmbYear.FindString(DateTime.Now.Year.ToString());
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket inside it, so a column
        /// name built from data stays a single identifier. Example: A]B becomes [A]]B].
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Wraps a value in single quotes and doubles any embedded quote. Example: O'X becomes
        /// 'O''X'.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Restores the idle state of the Generate button and hides the progress message. It is
        /// called from every generator's finally block and from DoWork's branch for an unknown
        /// report key.
        /// </summary>
        private void EnableBtn()
        {
            btnGenerate.Cursor = Cursors.Default;
            btnGenerate.Enabled = true;
            lblMsg.Visible = false;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It chooses one generator by the lowercased report key and
        /// runs it synchronously. The reset lines after the choice run once the generator returns,
        /// including when the generator returns early on cancellation.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            lblMsg.Text = "";
            btnGenerate.Enabled = false;

            if (cmbReport.SelectedValue.ToString().ToLower() == "itemlevelcat")
            {
                lblMsg.Visible = true;
                Generate_ItemLevelCatWise();
            }
            else if (cmbReport.SelectedValue.ToString().ToLower() == "custlevel")
            {
                lblMsg.Visible = true;
                Generate_CustLevel();
            }
            else if (cmbReport.SelectedValue.ToString().ToLower() == "itemlevel")
            {
                lblMsg.Visible = true;
                Generate_ItemLevel();
            }
            else
            {
                // Unknown key: no table is built and only the UI state is reset.
                EnableBtn();
            }

            lblMsg.Text = "";
            btnGenerate.Enabled = true;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Runs on the UI thread. Each generator first reports the number of source tables and then
        /// k*100/ctr once per table. Values above 100 are shown as 1 and all others as given.
        /// Example: 4 tables report 4, then 25, 50, 75 and 100. With 150 tables the first report
        /// shows as 1, then k = 1 gives 0, k = 2 gives 1, and the last gives 100.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage > 0)
            {
                progressBar1.Visible = true;
            }

            if (e.ProgressPercentage > 100)
                progressBar1.Value = 1;
            else
                progressBar1.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns, whatever the outcome. It hides the bar and
        /// the message; the button and cursor have already been reset by DoWork and the generator.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar1.Visible = false;
            lblMsg.Visible = false;
            lblMsg.Text = "";
        }

        /// <summary>
        /// Builds AllPartners_ItemLevelCatWise. It holds one row per distinct transaction type,
        /// partner, item, RopCode, item name and company for each month. For each customer type
        /// found in the source tables it adds six amount columns, then fills them with correlated
        /// sums. Columns are added as new customer types appear, so the table widens over
        /// successive runs.
        /// </summary>
        private void Generate_ItemLevelCatWise()
        {
            string sqry = "";
            string strWhere = "";
            string strMonth = "";
            string repCreateTableName = mRepDbName + ".dbo.AllPartners_ItemLevelCatWise";

            DataTable dt = new DataTable();
            DataTable dtcol = new DataTable();

            // Month key padded to two digits, for example "5" becomes "05" and "11" stays "11". It
            // is used only when a month is chosen, so the "00" produced for the placeholder never
            // reaches a query.
            strMonth = Convert.ToInt32(cmbMonth.SelectedValue) < 10 ? "0" + cmbMonth.SelectedValue.ToString() : cmbMonth.SelectedValue.ToString();
            int ctr = 0;
            int k = 1;
            try
            {
                // The month filter compares the last two characters of each table name, which are
                // the month part after the final underscore.
                if (cmbMonth.SelectedValue.ToString() != "0")
                    strWhere = " and RIGHT(Name,2)='" + strMonth + "'";
                // Financial-year filter on table names. RIGHT(Name,7) is the "YYYY_MM" suffix and
                // its first four characters are the year. With the selected year 2023, it keeps
                // tables for 2023 with months 04 to 12 and tables for 2024 with months 01 to 03,
                // which is April 2023 through March 2024.
                if (cmbYear.SelectedIndex >= 0)
                    strWhere = strWhere + " and ((LEFT(RIGHT(Name,7),4)='" + cmbYear.SelectedValue + "' and convert(int,RIGHT(Name,2))>3) or (LEFT(RIGHT(Name,7),4)='" + (Convert.ToInt32(cmbYear.SelectedValue) + 1) + "' and convert(int,RIGHT(Name,2))<4))";
                // The partner code, with quotes doubled, is matched as a substring anywhere in the
                // table name.
                if (cmbPartner.SelectedIndex > 0)
                    strWhere = strWhere + " and Name like '%" + cmbPartner.SelectedValue.ToString().Replace("'", "''") + "%'";

                // Lists the source tables in the report database that start with CIM_ and pass the
                // filters, sorted by name. The first row also serves as the template source below.
                dt = lib.ExecuteDataTable("SELECT  Name as [TABLE_NAME] FROM " + mRepDbName + ".sys.objects where type_desc='USER_TABLE' and left(Name,4)='CIM_' " + strWhere + " Order by Table_Name");

                ctr = dt.Rows.Count;
                // With no matching tables only the message is shown; the finally block still
                // resets the UI.
                if (ctr > 0)
                {
                    // Enlarges the form so the message label and progress bar below the buttons
                    // are visible while the run lasts.
                    this.Height = 245;
                    this.Width = 532;
                    lblMsg.Visible = true;

                    // If the target table is missing, SELECT TOP 1 ... INTO creates it with the
                    // column types of the first source table, and the DELETE then empties it. Only
                    // the seven base columns exist at this point; the customer-type columns are
                    // added per source table further down. An existing target keeps its rows from
                    // earlier runs.
                    sqry = @"IF NOT EXISTS(SELECT * FROM " + mRepDbName + @".sys.objects where type_desc='USER_TABLE' and Name ='AllPartners_ItemLevelCatWise'
                        and type_desc='USER_TABLE') 
                        BEGIN                         
                        select top 1 Trntype,'1001' as PartnerCode,('01-'+ RIGHT('0'+convert(varchar,FinMonth),2)+'-'+convert(varchar,FinYear)) as [Date],Itemc as ItemCode,RopCode,ItemName as [Item]
                        ,CompName as [Company] into " + repCreateTableName + @" from " + mRepDbName + ".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @"
                        delete from " + repCreateTableName + "; END";
                    lib.ExecuteQuery(sqry);
                    // The first progress report carries the table count, which ProgressChanged
                    // shows as is when it is 100 or less and as 1 otherwise.
                    backgroundWorker1.ReportProgress(ctr);

                    foreach (DataRow ldr in dt.Rows)
                    {
                        // Returning here still runs the finally block, so the UI is reset even on
                        // cancellation.
                        if (backgroundWorker1.CancellationPending)
                            return;
                        // Qualifies the name in place with the database and schema. The split
                        // below depends on this prefix.
                        ldr["TABLE_NAME"] = mRepDbName + ".dbo." + ldr["TABLE_NAME"];
                        lblMsg.Text = "Data Generation is Running Please Wait..." + ldr["TABLE_NAME"].ToString();
                        backgroundWorker1.ReportProgress(k * 100 / ctr);
                        k = k + 1;

                        // Splits the qualified name on underscores. Example:
                        // [db].dbo.CIM_77_2023_05 gives [1] "77" as the partner code, [2] "2023"
                        // as the year and [3] "05" as the month, which form the date string
                        // '01-05-2023'. This holds only while the partner segment contains no
                        // underscore.
                        string[] TableName = ldr["TABLE_NAME"].ToString().Split('_');

                        // Deleting before inserting makes a rerun replace that partner's month
                        // instead of duplicating it. The delete and the later updates find rows by
                        // a date string taken from the table name, while the insert builds the
                        // date from FinMonth and FinYear. They meet only when the name's year and
                        // month agree with the data inside the table.
                        sqry = "delete from " + repCreateTableName + " where PartnerCode=" + TableName[1] + " and Date='01-" + TableName[3] + "-" + TableName[2] + "'";
                        sqry = sqry + " insert into " + repCreateTableName + @"([Trntype],[PartnerCode],[Date],[ItemCode],[RopCode],[Item],[Company]) 
                                SELECT distinct [Trntype],[PartnerCode],('01-'+ case when FinMonth <10 then '0'+convert(nvarchar,FinMonth) else convert(nvarchar,FinMonth) End + '-' + convert(varchar,FinYear)) as [Date]
                                ,Itemc,[RopCode],[ItemName],CompName From " + ldr["TABLE_NAME"].ToString() + " GROUP BY [Trntype],[PartnerCode],Itemc,[RopCode],[ItemName],CompName,FinMonth,FinYear; ";

                        lib.ExecuteQuery(sqry);

                        // Builds one column name per customer type and measure. Spaces are removed
                        // and the type is upper-cased, then STRING_SPLIT returns one name per row.
                        // Example: types "hosp" and "Retail Shop" give HOSP_Qty through
                        // HOSP_TaxAmt followed by RETAILSHOP_Qty through RETAILSHOP_TaxAmt, twelve
                        // rows in all.
                        sqry = @"declare @lStr nvarchar(MAX),@columns varchar(MAX);
                                 with CTE as( select distinct REplace(Upper(CustType),' ','') as [CustType] from " + ldr["TABLE_NAME"].ToString() + @" )
                                 select  @columns=coalesce(@columns + ',', '') + CustType + '_Qty,' + CustType + '_Value,' + CustType + '_ScmAmt,' + CustType + '_DisAmt,' + CustType + '_NetAmt,' + CustType + '_TaxAmt' from CTE order by CustType;                                 
                                 SELECT value FROM STRING_SPLIT(@columns,',')";
                        dtcol = lib.ExecuteDataTable(sqry);

                        foreach (DataRow ldrcol in dtcol.Rows)
                        {
                            // Adds each missing column as decimal(18,2), checking by table and
                            // column name in the report database's INFORMATION_SCHEMA.
                            // QuoteLiteral and QuoteName keep the data-derived name inside the
                            // string literal and the identifier respectively.
                            sqry = "IF NOT EXISTS(SELECT * FROM " + mRepDbName + ".INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'AllPartners_ItemLevelCatWise' AND COLUMN_NAME =" + QuoteLiteral(ldrcol["value"].ToString()) + @") 
                                    BEGIN
                                    ALTER TABLE " + repCreateTableName + " ADD " + QuoteName(ldrcol["value"].ToString()) + @" decimal(18,2);
                                    END;";
                            lib.ExecuteQuery(sqry);
                        }
                        dtcol.Dispose();

                        // Reads the customer types again with the same normalisation as above, so
                        // each QuoteName below names a column that was just ensured.
                        dtcol = lib.ExecuteDataTable(@"select distinct REplace(Upper(CustType),' ','') as [CustType] from " + ldr["TABLE_NAME"].ToString() + " order by CustType");
                        foreach (DataRow ldrcol in dtcol.Rows)
                        {
                            string custType = ldrcol["CustType"].ToString();
                            // Six updates are sent as one batch for each customer type. Each sets
                            // one column to a correlated sum over source rows with the same
                            // transaction type, partner, item, RopCode, month and year, and this
                            // customer type with spaces removed. COLLATE aligns the string
                            // comparisons between target and source. Only target rows of this
                            // partner and date are touched, and a row with no matching source rows
                            // gets NULL. Example: rows with IssuedQty 3 and 4 at Cost 10 and 12
                            // give Qty 7 and Value 78.00.
                            sqry = "update t set t." + QuoteName(custType + "_Qty") + "=(select convert(int,sum(isnull(c.IssuedQty,0))) from " + ldr["TABLE_NAME"].ToString() + @" c where c.Trntype=t.Trntype COLLATE SQL_Latin1_General_CP1_CI_AS and c.PartnerCode=t.PartnerCode COLLATE SQL_Latin1_General_CP1_CI_AS
                                    and c.Itemc=t.ItemCode and c.RopCode=t.RopCode COLLATE SQL_Latin1_General_CP1_CI_AS and convert(int,c.FinMonth)=" + TableName[3] + " and c.FinYear=" + TableName[2] + " and REPLACE(c.CustType,' ','')=" + QuoteLiteral(custType) + " group by c.Itemc) from " + repCreateTableName + " t where t.PartnerCode=" + TableName[1] + " and t.Date='01-" + TableName[3] + "-" + TableName[2] + "';";

                            sqry = sqry + "update t set t." + QuoteName(custType + "_Value") + "=(select convert(decimal(18,2),sum(isnull(c.IssuedQty,0)*isnull(c.Cost,0))) from " + ldr["TABLE_NAME"].ToString() + @" c where c.Trntype=t.Trntype  COLLATE SQL_Latin1_General_CP1_CI_AS
                                    and c.PartnerCode=t.PartnerCode COLLATE SQL_Latin1_General_CP1_CI_AS and c.Itemc=t.ItemCode and c.RopCode=t.RopCode COLLATE SQL_Latin1_General_CP1_CI_AS and convert(int,c.FinMonth)=" + TableName[3] + " and c.FinYear=" + TableName[2] + " and REPLACE(c.CustType,' ','')=" + QuoteLiteral(custType) + " group by c.Itemc) from " + repCreateTableName + " t where t.PartnerCode=" + TableName[1] + " and t.Date='01-" + TableName[3] + "-" + TableName[2] + "';";

                            sqry = sqry + "update t set t." + QuoteName(custType + "_ScmAmt") + "=(select convert(decimal(18,2),sum(isnull(c.ScmPerAmt,0))) from " + ldr["TABLE_NAME"].ToString() + @" c where c.Trntype=t.Trntype  COLLATE SQL_Latin1_General_CP1_CI_AS
                                    and c.PartnerCode=t.PartnerCode COLLATE SQL_Latin1_General_CP1_CI_AS and c.Itemc=t.ItemCode and c.RopCode=t.RopCode COLLATE SQL_Latin1_General_CP1_CI_AS and convert(int,c.FinMonth)=" + TableName[3] + " and c.FinYear=" + TableName[2] + " and REPLACE(c.CustType,' ','')=" + QuoteLiteral(custType) + " group by c.Itemc) from " + repCreateTableName + " t where t.PartnerCode=" + TableName[1] + " and t.Date='01-" + TableName[3] + "-" + TableName[2] + "';";

                            sqry = sqry + "update t set t." + QuoteName(custType + "_DisAmt") + "=(select convert(decimal(18,2),sum(isnull(c.DisAmt,0))) from " + ldr["TABLE_NAME"].ToString() + @" c where c.Trntype=t.Trntype  COLLATE SQL_Latin1_General_CP1_CI_AS
                                    and c.PartnerCode=t.PartnerCode COLLATE SQL_Latin1_General_CP1_CI_AS and c.Itemc=t.ItemCode and c.RopCode=t.RopCode COLLATE SQL_Latin1_General_CP1_CI_AS and convert(int,c.FinMonth)=" + TableName[3] + " and c.FinYear=" + TableName[2] + " and REPLACE(c.CustType,' ','')=" + QuoteLiteral(custType) + " group by c.Itemc) from " + repCreateTableName + " t where t.PartnerCode=" + TableName[1] + " and t.Date='01-" + TableName[3] + "-" + TableName[2] + "';";

                            sqry = sqry + "update t set t." + QuoteName(custType + "_NetAmt") + "=(select convert(decimal(18,2),sum(isnull(c.NetValue,0))) from " + ldr["TABLE_NAME"].ToString() + @" c where c.Trntype=t.Trntype  COLLATE SQL_Latin1_General_CP1_CI_AS
                                    and c.PartnerCode=t.PartnerCode COLLATE SQL_Latin1_General_CP1_CI_AS and c.Itemc=t.ItemCode and c.RopCode=t.RopCode COLLATE SQL_Latin1_General_CP1_CI_AS and convert(int,c.FinMonth)=" + TableName[3] + " and c.FinYear=" + TableName[2] + " and REPLACE(c.CustType,' ','')=" + QuoteLiteral(custType) + " group by c.Itemc) from " + repCreateTableName + " t where t.PartnerCode=" + TableName[1] + " and t.Date='01-" + TableName[3] + "-" + TableName[2] + "';";

                            sqry = sqry + "update t set t." + QuoteName(custType + "_TaxAmt") + "=(select convert(decimal(18,2),sum(isnull(c.TaxAmt,0))) from " + ldr["TABLE_NAME"].ToString() + @" c where c.Trntype=t.Trntype COLLATE SQL_Latin1_General_CP1_CI_AS 
                                    and c.PartnerCode=t.PartnerCode COLLATE SQL_Latin1_General_CP1_CI_AS and c.Itemc=t.ItemCode and c.RopCode=t.RopCode COLLATE SQL_Latin1_General_CP1_CI_AS and convert(int,c.FinMonth)=" + TableName[3] + " and c.FinYear=" + TableName[2] + " and REPLACE(c.CustType,' ','')=" + QuoteLiteral(custType) + " group by c.Itemc) from " + repCreateTableName + " t where t.PartnerCode=" + TableName[1] + " and t.Date='01-" + TableName[3] + "-" + TableName[2] + "';";

                            lib.ExecuteQuery(sqry);
                        }

                        // Replaces RopCode with the mapped value from AP_ItemMap, matching on
                        // partner code and the partner's item code. This must follow the updates
                        // above, because they join source rows on the original RopCode.
                        sqry = "update t set t.RopCode=i.ApolloRop from " + repCreateTableName + @" t inner join AP_ItemMap i on 
                                t.PartnerCode collate SQL_Latin1_General_CP1_CI_AS=i.PartnerCode and t.ItemCode=i.PartnerItemc  where t.Date='01-" + TableName[3] + "-" + TableName[2] + "' and t.PartnerCode=" + TableName[1];
                        lib.ExecuteQuery(sqry);
                    }

                    // A cancellation during the last table skips the success message.
                    if (backgroundWorker1.CancellationPending)
                        return;
                    MessageBox.Show(this, "Data Generated Successfully.", "DorreTra",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("No Record Available.", "DorreTra", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (SqlException myerror)
            {
                // sqry still holds the statement that failed, so the log entry records both the
                // error and the exact SQL. The form is then closed.
                lib.CreateErroLog(myerror.ToString() + Environment.NewLine + sqry, "ErrLogGenTable.txt");
                MessageBox.Show(this, myerror.ToString(), "DorreTra", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Close();
            }
            catch (Exception ex)
            {
                // Errors other than SQL errors go to the general error log without the query text.
                lib.WriteErroLog(ex);
                MessageBox.Show(this, ex.ToString(), "DorreTra",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Close();
            }
            finally
            {
                // Runs on normal completion, on the early cancellation return and after either
                // catch, restoring the button, the progress bar, the message and the compact size.
                EnableBtn();
                progressBar1.Value = 0;
                lblMsg.Visible = false;
                this.Height = 199;
                this.Width = 532;
            }
        }

        /// <summary>
        /// Builds AllPartners_CustLevel. It holds one row per transaction type, customer, pin code
        /// and customer type for each partner and month, with order, issue, return, discount,
        /// margin and invoice figures. It uses the same source-table filter, template creation and
        /// per-table delete-then-insert as the category-wise generator, but inserts everything in
        /// one statement per table.
        /// </summary>
        private void Generate_CustLevel()
        {
            string sqry = "";
            string strWhere = "";
            string strMonth = "";
            string repCreateTableName = mRepDbName + ".dbo.AllPartners_CustLevel";

            DataTable dt = new DataTable();

            strMonth = Convert.ToInt32(cmbMonth.SelectedValue) < 10 ? "0" + cmbMonth.SelectedValue.ToString() : cmbMonth.SelectedValue.ToString();
            int ctr = 0;
            int k = 1;
            try
            {
                if (cmbMonth.SelectedValue.ToString() != "0")
                    strWhere = " and RIGHT(Name,2)='" + strMonth + "'";
                // Same financial-year rule as the category-wise report, with the year written
                // unquoted in the comparison.
                if (cmbYear.SelectedIndex >= 0)
                    strWhere = strWhere + " and ((LEFT(RIGHT(Name,7),4)=" + cmbYear.SelectedValue + " and convert(int,RIGHT(Name,2))>3) or (LEFT(RIGHT(Name,7),4)=" + (Convert.ToInt32(cmbYear.SelectedValue) + 1) + " and convert(int,RIGHT(Name,2))<4))";
                if (cmbPartner.SelectedIndex > 0)
                    strWhere = strWhere + " and Name like '%" + cmbPartner.SelectedValue.ToString().Replace("'", "''") + "%'";

                dt = lib.ExecuteDataTable("SELECT  Name as [TABLE_NAME] FROM " + mRepDbName + ".sys.objects where type_desc='USER_TABLE' and left(Name,4)='CIM_' " + strWhere + " Order by Table_Name");

                ctr = dt.Rows.Count;
                if (ctr > 0)
                {
                    this.Height = 245;
                    this.Width = 532;
                    lblMsg.Visible = true;

                    // Creates the target from one aggregated row of the first source table, then
                    // empties it. The per-table insert below gives no column list, so its select
                    // list must keep exactly this column order and compatible types.
                    sqry = @"IF NOT EXISTS(SELECT * FROM " + mRepDbName + @".sys.objects where type_desc='USER_TABLE' and Name ='AllPartners_CustLevel'
                        and type_desc='USER_TABLE') 
                        BEGIN           
                        select top 1 Trntype,'Cust' as [Level], isnull(Pin,0) as [PinCode],CustType as [Category],'1042' as [PartnerCode],('01-'+ RIGHT('0'+convert(varchar,FinMonth),2)+'-'+convert(varchar,FinYear)) as [Date], 
                        isnull(PartyAltercode,'') as [CustCode],PartyName as [CustName],(select case when sum(isnull(s.CancelCount,0))>0 and isnull(Convert(decimal(18,0),sum(s.OrderItems)-sum(s1.IssueItems)),0)>0 then 
                        isnull(Convert(decimal(18,0),(sum(s.OrderItems)-sum(s.IssueItems)) * sum(isnull(s.Srate,0))),0) else 0 end from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s 
                        where s.Trntype=s1.Trntype and s.PartyAltercode=s1.PartyAltercode COLLATE DATABASE_DEFAULT) as [CancledBillAmt],case when s1.Trntype='SB' then 
                        isnull((select top(1) s.invCount + s.CancelCount from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s where s.Trntype='SB' and s.PartyAltercode=s1.PartyAltercode 
                        COLLATE DATABASE_DEFAULT),0) else 0 End as [NoOfOrders],case when s1.Trntype='SB' then isnull(Convert(decimal(18,0),sum(IssueItems)),0) else 0 End as IssueItems,case when sum(OrderItems) = 0 then 
                        isnull(Convert(decimal(18,0),sum(IssueItems)),0) else isnull(Convert(decimal(18,0),sum(OrderItems)),0) end as [OrderItems],case when s1.Trntype='SB' then isnull(Convert(decimal(18,0),sum(OrderValue)),0)
                        else 0 End as OrderValue,case when s1.Trntype='SB' then isnull(Convert(decimal(18,0),sum(NetValue)),0) else 0 End  as [IssueValue],isnull(Convert(decimal(18,0),sum(TaxAmt)),0) as TaxAmt,case when sum(GrossValue)=0 then
                        0 else isnull(Convert(decimal(18,2),(sum(DisAmt)/sum(GrossValue))*100),0) end as [Dis%],isnull(Convert(decimal(18,0),sum(DisAmt)),0) as DisVal,case when s1.Trntype='SR' then isnull((select Convert(decimal(18,0),sum(IssueItems)) 
                        from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s where Trntype = 'SR' and s.PartyAltercode=s1.PartyAltercode COLLATE DATABASE_DEFAULT),0) else 0 End as [ReturnItem],case when s1.Trntype='SR' then  
                        isnull((select Convert(decimal(18,0),sum(NetValue)) from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s where Trntype = 'SR' and s.PartyAltercode=s1.PartyAltercode COLLATE DATABASE_DEFAULT),0) else 0 End as [ReturnValue],
                        isnull(case when Trntype = 'SB' then case when sum(NetValue)=0 then 0 else isnull(Convert(decimal(18,2),(sum(NetValue)-sum(cost*IssuedQty))/sum(NetValue)*100),0) end else 0 end,0) as [GP%],case when s1.Trntype='SB' then 
                        isnull((select top(1) s.invCount from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s where s.Trntype='SB' and s.PartyAltercode=s1.PartyAltercode COLLATE DATABASE_DEFAULT),0) else 0 End as [Invcount],case when s1.Trntype='SB' then 
                        isnull((select top(1) s.CancelCount from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s where s.Trntype='SB' and s.PartyAltercode=s1.PartyAltercode COLLATE DATABASE_DEFAULT),0) else 0 End [CancelCount] into " + repCreateTableName + @"
                        from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s1 group by Trntype,FinMonth,FinYear,PartyAltercode,PartyName,Pin,CustType order by PartyName ; delete from " + repCreateTableName + "; END";
                    lib.ExecuteQuery(sqry);
                    // Progress starts with the table count, exactly as in the other generators.
                    backgroundWorker1.ReportProgress(ctr);

                    foreach (DataRow ldr in dt.Rows)
                    {
                        if (backgroundWorker1.CancellationPending)
                            return;
                        ldr["TABLE_NAME"] = mRepDbName + ".dbo." + ldr["TABLE_NAME"];
                        lblMsg.Text = "Data Generation is Running Please Wait..." + ldr["TABLE_NAME"].ToString();
                        backgroundWorker1.ReportProgress(k * 100 / ctr);
                        k = k + 1;

                        string[] TableName = ldr["TABLE_NAME"].ToString().Split('_');

                        // Clears this partner's rows for the date taken from the table name before
                        // re-inserting them. The delete and the insert are sent as one batch.
                        sqry = "delete from " + repCreateTableName + " where PartnerCode=" + TableName[1] + " and Date='01-" + TableName[3] + "-" + TableName[2] + "';";

                        // Aggregates per customer. Order, issue and invoice figures count only for
                        // SB rows, and return figures only for SR rows. OrderItems falls back to
                        // IssueItems when the order sum is 0. Dis% is DisAmt over GrossValue times
                        // 100, and 0 when gross is 0; for example 50 over 1000 gives 5.00. GP% is
                        // (NetValue minus cost times IssuedQty) over NetValue times 100; for
                        // example 1000 and 800 give 20.00.
                        sqry = sqry + "insert into " + mRepDbName + @".dbo.AllPartners_CustLevel select Trntype,'Cust' as [Level], isnull(Pin,0) as [PinCode],CustType as [Category]," + TableName[1] + @" as [PartnerCode], 
                            '01-" + TableName[3] + "-" + TableName[2] + @"' as [Date], isnull(PartyAltercode,'') as [CustCode],PartyName as [CustName],(select case when sum(isnull(s.CancelCount,0))>0 and 
                            isnull(Convert(decimal(18,0),sum(s.OrderItems)-sum(s1.IssueItems)),0)>0 then isnull(Convert(decimal(18,0),(sum(s.OrderItems)-sum(s.IssueItems)) * sum(isnull(s.Srate,0))),0) else 0 end 
                            from " + ldr["TABLE_NAME"].ToString() + @" s where s.Trntype=s1.Trntype and s.PartyAltercode=s1.PartyAltercode COLLATE DATABASE_DEFAULT) as [CancledBillAmt],case when s1.Trntype='SB' 
                            then isnull((select top 1 (s.invCount + s.CancelCount) from " + ldr["TABLE_NAME"].ToString() + @" s where s.Trntype='SB' and s.PartyAltercode=s1.PartyAltercode COLLATE DATABASE_DEFAULT),0) else 0 End as [NoOfOrders],
                            case when s1.Trntype='SB' then isnull(Convert(decimal(18,0),sum(IssueItems)),0) else 0 End as IssueItems,case when sum(OrderItems) = 0 then isnull(Convert(decimal(18,0),sum(IssueItems)),0) else isnull(Convert(decimal(18,0),sum(OrderItems)),0) end as [OrderItems],
                            case when s1.Trntype='SB' then isnull(Convert(decimal(18,0),sum(OrderValue)),0) else 0 End as OrderValue,case when s1.Trntype='SB' then isnull(Convert(decimal(18,0),sum(NetValue)),0) else 0 end as [IssueValue],isnull(Convert(decimal(18,0),sum(TaxAmt)),0) as TaxAmt,
                            case when sum(GrossValue)=0 then 0 else isnull(Convert(decimal(18,2),(sum(DisAmt)/sum(GrossValue))*100),0) end as [Dis%],isnull(Convert(decimal(18,0),sum(DisAmt)),0) as DisVal,case when s1.Trntype='SR' then isnull((select Convert(decimal(18,0),sum(IssueItems)) from " + ldr["TABLE_NAME"].ToString() + @" s 
                            where Trntype = 'SR' and s.PartyAltercode=s1.PartyAltercode COLLATE DATABASE_DEFAULT),0) else 0 End as [ReturnItem],case when s1.Trntype='SR' then isnull((select Convert(decimal(18,0),sum(NetValue)) from  " + ldr["TABLE_NAME"].ToString() + @" s where Trntype = 'SR' and s.PartyAltercode=s1.PartyAltercode 
                            COLLATE DATABASE_DEFAULT),0) else 0 End as [ReturnValue],isnull(case when Trntype = 'SB' then case when sum(NetValue)=0 then 0 else isnull(Convert(decimal(18,2),(sum(NetValue)-sum(cost*IssuedQty))/sum(NetValue)*100),0) end else 0 end,0) as [GP%],case when s1.Trntype='SB' then isnull((select top 1 s.invCount from 
                            " + ldr["TABLE_NAME"].ToString() + @" s where s.Trntype='SB' and s.PartyAltercode=s1.PartyAltercode COLLATE DATABASE_DEFAULT),0) else 0 End as [Invcount],case when s1.Trntype='SB' then isnull((select top 1 s.CancelCount from " + ldr["TABLE_NAME"].ToString() + @" s where s.Trntype='SB' and s.PartyAltercode=s1.PartyAltercode 
                            COLLATE DATABASE_DEFAULT),0) else 0 End as [CancelCount] from  " + ldr["TABLE_NAME"].ToString() + @"  s1 group by Trntype,FinMonth,FinYear,PartyAltercode,PartyName,Pin,CustType order by PartyName";
                        lib.ExecuteQuery(sqry);
                    }

                    // As in the other generators, cancellation after the loop skips the success
                    // message.
                    if (backgroundWorker1.CancellationPending)
                        return;
                    MessageBox.Show(this, "Data Generated Successfully.", "DorreTra",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("No Record Available.", "DorreTra", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (SqlException myerror)
            {
                // The log keeps the failing SQL together with the error before the form closes.
                lib.CreateErroLog(myerror.ToString() + Environment.NewLine + sqry, "ErrLogGenTable.txt");
                MessageBox.Show(this, myerror.ToString(), "DorreTra", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Close();
            }
            catch (Exception ex)
            {
                lib.WriteErroLog(ex);
                MessageBox.Show(this, ex.ToString(), "DorreTra",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Close();
            }
            finally
            {
                // Restores the idle UI and size on every exit path, including the cancellation
                // return.
                EnableBtn();
                progressBar1.Value = 0;
                lblMsg.Visible = false;
                this.Height = 199;
                this.Width = 532;
            }
        }

        /// <summary>
        /// Builds AllPartners_ItemLevel. It holds one row per transaction type, RopCode, item,
        /// company, closing quantity and closing value for each partner and month, with sales,
        /// order, discount, scheme, margin and customer-count figures. It follows the same filter,
        /// template and delete-then-insert sequence as the other two generators.
        /// </summary>
        private void Generate_ItemLevel()
        {
            string sqry = "";
            string strWhere = "";
            string strMonth = "";
            string repCreateTableName = mRepDbName + ".dbo.AllPartners_ItemLevel";

            DataTable dt = new DataTable();

            strMonth = Convert.ToInt32(cmbMonth.SelectedValue) < 10 ? "0" + cmbMonth.SelectedValue.ToString() : cmbMonth.SelectedValue.ToString();
            int ctr = 0;
            int k = 1;
            try
            {                                
                if (cmbMonth.SelectedValue.ToString() != "0")
                    strWhere = " and RIGHT(Name,2)='" + strMonth + "'";
                // Same April-to-March window as the other generators: the selected year from month
                // 04 and the following year up to month 03.
                if (cmbYear.SelectedIndex >= 0)
                    strWhere = strWhere + " and ((LEFT(RIGHT(Name,7),4)=" + cmbYear.SelectedValue + " and convert(int,RIGHT(Name,2))>3) or (LEFT(RIGHT(Name,7),4)=" + (Convert.ToInt32(cmbYear.SelectedValue) + 1) + " and convert(int,RIGHT(Name,2))<4))";
                if (cmbPartner.SelectedIndex > 0)
                    strWhere = strWhere + " and Name like '%" + cmbPartner.SelectedValue.ToString().Replace("'", "''") + "%'";

                dt = lib.ExecuteDataTable("SELECT  Name as [TABLE_NAME] FROM " + mRepDbName + ".sys.objects where type_desc='USER_TABLE' and left(Name,4)='CIM_' " + strWhere + " Order by Table_Name");

                ctr = dt.Rows.Count;
                if (ctr > 0)
                {
                    this.Height = 245;
                    this.Width = 532;
                    lblMsg.Visible = true;

                    // Template creation from the first source table. The insert below has no
                    // column list, so it must keep this column order.
                    sqry = @"IF NOT EXISTS(SELECT * FROM " + mRepDbName + @".sys.objects where type_desc='USER_TABLE' and Name ='AllPartners_ItemLevel'
                        and type_desc='USER_TABLE') 
                        BEGIN           
                        select top 1 Trntype,'1010' as PartnerCode,('01-'+ RIGHT('0'+convert(varchar,FinMonth),2)+'-'+convert(varchar,FinYear)) as [Date],RopCode,
                        ItemName as [Item],CompName as [Company],case when  TrnType='SB' then Convert(decimal(18,0),sum(IssuedQty)) else 0 End as [TotalSaleQty],
                        Convert(decimal(18,0),sum(GrossValue)) as [GrossValue],Convert(decimal(18,0),sum(NetValue)) as [NetValue],Convert(decimal(18,0),sum(TaxAmt)) as [TaxAmt],
                        Convert(decimal(18,0),sum(DisAmt)) as [DisAmt],Convert(decimal(18,0),sum(isnull(ScmPerAmt,0))) as [ScmperAmt],Convert(decimal(18,0),isnull(sum(skufillrate),0)) as [SkuFillRate],
                        Convert(decimal(18,0),isnull(sum(valuefillrate),0)) as [ValueFillRate],(select count(*) from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s 
                        where s.Trntype=s1.Trntype and s.itemc=s1.itemc ) as [TotalCust],case when Trntype='SB' then (case when sum(OrderQty)<sum(IssuedQty) then sum(IssuedQty) else sum(OrderQty) End) else 0 end as [TotalOrderQty],
                        Convert(decimal(18,0),sum(case when Trntype = 'SB' then OrderValue else 0 end)) as [TotalOrderVal],case when sum(NetValue) = 0 then 0 else Convert(decimal(18,2),(sum(AvgDisValue)/sum(NetValue))*100) end as [AvgDis%],Convert(decimal(18,0),sum(AvgDisValue)) as [AvgDisVal], 
                        case when sum(NetValue) = 0 then 0 else Convert(decimal(18,2),(sum(AvgScmValue)/sum(NetValue))*100) end as [AvgScm%],Convert(decimal(18,0),sum(AvgScmValue )) as AvgScmVal, case when Trntype = 'SB' then
                        case when sum(NetValue) = 0 then 0 else Convert(decimal(18,2),(sum(NetValue)-sum(cost*IssuedQty))/sum(NetValue)*100) end else 0 end as [GP%],Convert(decimal(18,0),ClQty) as ClQty,Convert(decimal(18,0),ClValue) as ClValue,
                        case when TrnType='SB' then Sum(invCount) else 0 End as [Invcount],Sum(CancelCount) as [CancelCount],(select count(*) from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s 
                        where s.Trntype=s1.Trntype and s.itemc=s1.itemc and lower(left(s.CustType,6))='apollo') as [CountofApolloCustomers],(select count(*) from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s 
                        where s.Trntype=s1.Trntype and s.itemc=s1.itemc and lower(left(s.CustType,6))<>'apollo') as [CountofTradeCustomers] into " + mRepDbName + @".dbo.AllPartners_ItemLevel from " + mRepDbName + @".dbo." + dt.Rows[0]["TABLE_NAME"].ToString() + @" s1 
                        group by Trntype,FinYear,FinMonth,RopCode,ItemName,CompName,Itemc,ClQty,ClValue order by Trntype,ropcode ; delete from " + repCreateTableName + "; END";
                    lib.ExecuteQuery(sqry);
                    // The table count is reported first, as in the other generators.
                    backgroundWorker1.ReportProgress(ctr);

                    foreach (DataRow ldr in dt.Rows)
                    {
                        if (backgroundWorker1.CancellationPending)
                            return;
                        ldr["TABLE_NAME"] = mRepDbName + ".dbo." + ldr["TABLE_NAME"];
                        lblMsg.Text = "Data Generation is Running Please Wait..." + ldr["TABLE_NAME"].ToString();
                        backgroundWorker1.ReportProgress(k * 100 / ctr);
                        k = k + 1;

                        string[] TableName = ldr["TABLE_NAME"].ToString().Split('_');

                        // The delete uses the partner and date parsed from the table name, so a
                        // rerun replaces that month's rows.
                        sqry = "delete from " + repCreateTableName + " where PartnerCode=" + TableName[1] + " and Date='01-" + TableName[3] + "-" + TableName[2] + "';";

                        // TotalCust counts source rows with the same transaction type and item
                        // code. The last two counts split those rows by whether the first six
                        // characters of CustType, lowercased, equal a fixed word. For SB rows,
                        // TotalOrderQty is the larger of the order and issued sums; for example,
                        // order 40 and issued 45 give 45. AvgDis%, AvgScm% and GP% divide by
                        // NetValue and are 0 when it sums to 0.
                        sqry = sqry + "insert into " + mRepDbName + @".dbo.AllPartners_ItemLevel select Trntype," + TableName[1] + @"  as [PartnerCode],'01-" + TableName[3] + "-" + TableName[2] + @"' as [Date],
                            RopCode,ItemName,CompName,case when TrnType='SB' then Convert(decimal(18,0),sum(IssuedQty)) else 0 End as [TotalSaleQty],Convert(decimal(18,0),sum(isnull(GrossValue,0))) as [GrossValue],
                            Convert(decimal(18,0),sum(isnull(NetValue,0))) as [NetValue],Convert(decimal(18,0),sum(isnull(TaxAmt,0))) as [TaxAmt],Convert(decimal(18,0),sum(isnull(DisAmt,0))) as [DisAmt],
                            Convert(decimal(18,0),sum(isnull(ScmPerAmt,0))) as [ScmperAmt],Convert(decimal(18,0),isnull(sum(skufillrate),0)) as [SkuFillRate],Convert(decimal(18,0),sum(isnull(valuefillrate,0))) as [ValueFillRate],
                            (select count(*) from " + ldr["TABLE_NAME"].ToString() + @" s where s.Trntype=s1.Trntype and s.itemc=s1.itemc ) as [TotalCust],case when Trntype='SB' then (case when sum(OrderQty)<sum(IssuedQty) then 
                            sum(IssuedQty) else sum(OrderQty) End) else 0 end as [TotalOrderQty],Convert(decimal(18,0),sum(case when Trntype = 'SB' then OrderValue else 0 end))  as [TotalOrderVal],case when sum(NetValue) = 0 then 0 
                            else Convert(decimal(18,2),(sum(isnull(AvgDisValue,0))/sum(isnull(NetValue,0)))*100) end as [AvgDis%],Convert(decimal(18,0),sum(isnull(AvgDisValue,0)))  as [AvgDisVal],case when sum(NetValue) = 0 then 0 
                            else Convert(decimal(18,2),(sum(isnull(AvgScmValue,0))/sum(isnull(NetValue,0)))*100) end as [AvgScm%],Convert(decimal(18,0),sum(isnull(AvgScmValue,0))) as [AvgScmVal],case when Trntype = 'SB' then 
                            case when sum(NetValue) = 0 then 0 else Convert(decimal(18,2),(sum(isnull(NetValue,0))-sum(isnull(cost,0)*isnull(IssuedQty,0)))/sum(isnull(NetValue,0))*100) end else 0 end as [GP%],Convert(decimal(18,0),ClQty) as [ClQty],
                            Convert(decimal(18,0),ClValue) as [ClValue],case when TrnType='SB' then Sum(invCount) else 0 End as [Invcount],Sum(CancelCount) as [CancelCount],(select count(*) from " + ldr["TABLE_NAME"].ToString() + @" s 
                            where s.Trntype=s1.Trntype and s.itemc=s1.itemc and lower(left(s.CustType,6))='apollo') as [CountofApolloCustomers],(select count(*) from " + ldr["TABLE_NAME"].ToString() + @" s where s.Trntype=s1.Trntype and 
                            s.itemc=s1.itemc and lower(left(s.CustType,6))<>'apollo') as [CountofTradeCustomers]  from " + ldr["TABLE_NAME"].ToString() + @" s1 group by Trntype,FinMonth,FinYear,RopCode,ItemName,CompName,Itemc,ClQty,ClValue 
                            order by Trntype,ropcode ";
                        lib.ExecuteQuery(sqry);
                    }

                    // A cancellation during the last table skips the success message.
                    if (backgroundWorker1.CancellationPending)
                        return;
                    MessageBox.Show(this, "Data Generated Successfully.", "DorreTra",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);

                }
                else
                {
                    MessageBox.Show("No Record Available.", "DorreTra", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }
            catch (SqlException myerror)
            {
                // The log records both the error and the statement text held in sqry before the
                // form closes.
                lib.CreateErroLog(myerror.ToString() + Environment.NewLine + sqry, "ErrLogGenTable.txt");
                MessageBox.Show(this, myerror.ToString(), "DorreTra", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Close();
            }
            catch (Exception ex)
            {
                lib.WriteErroLog(ex);
                MessageBox.Show(this, ex.ToString(), "DorreTra", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Close();
            }
            finally
            {
                // Restores the idle UI and the compact size on every exit path.
                EnableBtn();
                progressBar1.Value = 0;
                lblMsg.Visible = false;
                this.Height = 199;
                this.Width = 532;
            }
        }

    }
}
