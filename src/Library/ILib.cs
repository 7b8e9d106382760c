/*
 * Declares one contract for SQL Server data access through ADO.NET types, alongside error logging,
 * string encryption, table maintenance and date helpers, so callers depend on ILib rather than on
 * a concrete class.
 */
using System;
using System.Data;
using System.Data.SqlClient;

interface ILib
    {
        SqlConnection con { get; }
        Boolean Connect();
        Boolean ExecuteQuery(String sql);
        /// <summary>
        /// The transaction is passed by ref, so an implementation can read or replace the caller's
        /// SqlTransaction variable; lRecordsAffected is 0 when the caller omits it.
        /// </summary>
        Boolean ExecuteQuery(String lstr, ref SqlTransaction lTrn, long lRecordsAffected = 0);
        int RecordCount(String str, ref SqlTransaction lTrn);
        DataSet ExecuteProc(string CommText, SqlParameter[] SqlParam);
        String GetDate(String str);
        String ExecuteScalar(String str);
        int RecordCount(String str);
        DataSet ExecuteCmd(string sql);
        /// <summary>
        /// A SqlDataReader is readable only while its connection stays open, so the caller should
        /// dispose it after reading.
        /// </summary>
        SqlDataReader ExecuteDataReader(String Sql);
        DataTable ExecuteDataTable(String sql);
        void SqlBulkInsert(DataTable ldt, String lTableName, String lStr);
        void WriteErroLog(Exception ex);
        void WriteErroLog(String message, String lFileName = "");
        void CreateErroLog(String message, String lFileName = "");
        void DropTable(String ltableName);
        DataTable ConvertOfString(DataTable dt);
        DataTable ConvertNullToString(DataTable dt);
        void AlterDataType(String lTable, String oldType, String newType);
        string Encrypt(string encryptString);
        string Decrypt(string cipherText);
        int FinancialYear(String ldate);
        string PostRequest(string ReqURL, string ReqString, string SuppId, string[] lParams);
        Boolean CheckStatusErr();
        bool CheckForInternetConnection();
        void CreateTrimFunction();
    }
