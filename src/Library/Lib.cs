using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

class Lib : ILib
{
    const string mDateFormat = "dd-MMM-yyyy";
    const string mErrLogFile = "ErrLog.txt";

    Boolean mErrLogged = false;

    public SqlConnection con { get; }

    public Lib()
    {
        con = new SqlConnection(ConfigurationManager.ConnectionStrings["DorreTra"].ConnectionString);
    }

    public Boolean Connect()
    {
        try
        {
            OpenCon();
            return true;
        }
        catch (Exception ex)
        {
            WriteErroLog(ex);
            return false;
        }
    }

    private void OpenCon()
    {
        if (con.State != ConnectionState.Open)
            con.Open();
    }

    private SqlCommand Command(String lstr)
    {
        OpenCon();
        return new SqlCommand(lstr, con);
    }

    public Boolean ExecuteQuery(String sql)
    {
        Command(sql).ExecuteNonQuery();
        return true;
    }

    public Boolean ExecuteQuery(String lstr, ref SqlTransaction lTrn, long lRecordsAffected = 0)
    {
        return new SqlCommand(lstr, lTrn.Connection, lTrn).ExecuteNonQuery() >= lRecordsAffected;
    }

    public int RecordCount(String str, ref SqlTransaction lTrn)
    {
        DataTable ldt = new DataTable();
        new SqlDataAdapter(new SqlCommand(str, lTrn.Connection, lTrn)).Fill(ldt);
        return ldt.Rows.Count;
    }

    public DataSet ExecuteProc(string CommText, SqlParameter[] SqlParam)
    {
        SqlCommand lCmd = Command(CommText);
        lCmd.CommandType = CommandType.StoredProcedure;
        lCmd.Parameters.AddRange(SqlParam);
        DataSet lds = new DataSet();
        new SqlDataAdapter(lCmd).Fill(lds);
        return lds;
    }

    public String GetDate(String str)
    {
        return Convert.ToDateTime(Command(str).ExecuteScalar()).ToString(mDateFormat);
    }

    public String ExecuteScalar(String str)
    {
        return Convert.ToString(Command(str).ExecuteScalar());
    }

    public int RecordCount(String str)
    {
        return ExecuteDataTable(str).Rows.Count;
    }

    public DataSet ExecuteCmd(string sql)
    {
        DataSet lds = new DataSet();
        new SqlDataAdapter(Command(sql)).Fill(lds);
        return lds;
    }

    public SqlDataReader ExecuteDataReader(String Sql)
    {
        return Command(Sql).ExecuteReader();
    }

    public DataTable ExecuteDataTable(String sql)
    {
        DataTable ldt = new DataTable();
        new SqlDataAdapter(Command(sql)).Fill(ldt);
        return ldt;
    }

    public void SqlBulkInsert(DataTable ldt, String lTableName, String lStr)
    {
        if (lStr != "")
            ExecuteQuery(lStr);
        OpenCon();
        using (SqlBulkCopy lBulk = new SqlBulkCopy(con))
        {
            lBulk.DestinationTableName = lTableName;
            lBulk.WriteToServer(ldt);
        }
    }

    public void WriteErroLog(Exception ex)
    {
        CreateErroLog(ex.ToString());
    }

    public void WriteErroLog(String message, String lFileName = "")
    {
        CreateErroLog(message, lFileName);
    }

    public void CreateErroLog(String message, String lFileName = "")
    {
        if (lFileName == "")
            lFileName = mErrLogFile;
        File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, lFileName), DateTime.Now.ToString(mDateFormat + " HH:mm:ss") + " : " + message + Environment.NewLine);
        mErrLogged = true;
    }

    public void DropTable(String ltableName)
    {
        ExecuteQuery("IF OBJECT_ID('" + ltableName.Replace("'", "''") + "', 'U') IS NOT NULL DROP TABLE " + ltableName);
    }

    public DataTable ConvertOfString(DataTable dt)
    {
        DataTable ldt = dt.Clone();
        foreach (DataColumn ldc in ldt.Columns)
            ldc.DataType = typeof(String);
        foreach (DataRow ldr in dt.Rows)
            ldt.ImportRow(ldr);
        return ldt;
    }

    public DataTable ConvertNullToString(DataTable dt)
    {
        DataTable ldt = ConvertOfString(dt);
        foreach (DataRow ldr in ldt.Rows)
            foreach (DataColumn ldc in ldt.Columns)
                if (ldr.IsNull(ldc))
                    ldr[ldc] = "";
        return ldt;
    }

    public void AlterDataType(String lTable, String oldType, String newType)
    {
        DataTable ldt = ExecuteDataTable("SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='" + lTable.Replace("'", "''") + "' AND DATA_TYPE='" + oldType.Replace("'", "''") + "'");
        foreach (DataRow ldr in ldt.Rows)
            ExecuteQuery("ALTER TABLE " + lTable + " ALTER COLUMN [" + ldr["COLUMN_NAME"] + "] " + newType);
    }

    private Aes CreateAes()
    {
        Rfc2898DeriveBytes lKey = new Rfc2898DeriveBytes(ConfigurationManager.AppSettings["EncryptKey"], Encoding.ASCII.GetBytes("DorreTra"));
        Aes lAes = Aes.Create();
        lAes.Key = lKey.GetBytes(32);
        return lAes;
    }

    public string Encrypt(string encryptString)
    {
        byte[] lBytes = Encoding.Unicode.GetBytes(encryptString);
        using (Aes lAes = CreateAes())
        {
            lAes.GenerateIV();
            return Convert.ToBase64String(lAes.IV.Concat(lAes.CreateEncryptor().TransformFinalBlock(lBytes, 0, lBytes.Length)).ToArray());
        }
    }

    public string Decrypt(string cipherText)
    {
        byte[] lBytes = Convert.FromBase64String(cipherText);
        using (Aes lAes = CreateAes())
        {
            lAes.IV = lBytes.Take(16).ToArray();
            return Encoding.Unicode.GetString(lAes.CreateDecryptor().TransformFinalBlock(lBytes, 16, lBytes.Length - 16));
        }
    }

    public int FinancialYear(String ldate)
    {
        DateTime ldt = Convert.ToDateTime(ldate);
        return ldt.Month > 3 ? ldt.Year : ldt.Year - 1;
    }

    public string PostRequest(string ReqURL, string ReqString, string SuppId, string[] lParams)
    {
        HttpWebRequest lReq = (HttpWebRequest)WebRequest.Create(ReqURL);
        lReq.Method = "POST";
        lReq.Headers.Add("SuppId", SuppId);
        foreach (string lParam in lParams)
            lReq.Headers.Add(lParam);
        byte[] lBytes = Encoding.UTF8.GetBytes(ReqString);
        using (Stream lStream = lReq.GetRequestStream())
            lStream.Write(lBytes, 0, lBytes.Length);
        using (StreamReader lReader = new StreamReader(lReq.GetResponse().GetResponseStream()))
            return lReader.ReadToEnd();
    }

    public Boolean CheckStatusErr()
    {
        Boolean lErr = mErrLogged;
        mErrLogged = false;
        return lErr;
    }

    public bool CheckForInternetConnection()
    {
        try
        {
            using (WebClient lClient = new WebClient())
            using (lClient.OpenRead(ConfigurationManager.AppSettings["InternetCheckUrl"]))
                return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public void CreateTrimFunction()
    {
        ExecuteQuery("IF OBJECT_ID('dbo.TRIM') IS NULL EXEC('CREATE FUNCTION dbo.TRIM(@lstr nvarchar(max)) RETURNS nvarchar(max) AS BEGIN RETURN LTRIM(RTRIM(@lstr)) END')");
    }
}
