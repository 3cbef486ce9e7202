/*
 * Runs the two SQL commands the icon migration needs: a count of the rows with a given icon key,
 * and an insert of one icon's key and image bytes. Each call opens and disposes its own connection
 * from the connection string passed in. The SQL text comes from GlobalVariables.
 */
using IconFinder.Common;
using System;
using System.Data;
using System.Data.SqlClient;

namespace IconFinder.DAL
{
  public  class UploadIconToDB
    {
        /// <summary>
        /// Method To Check Icon Already Exists
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <param name="ImageName"></param>
        /// <returns></returns>
      public bool CheckIsAlreadyExists(string ConnectionString, string ImageName)
      {
          using (SqlConnection SQLConnectionObj = new SqlConnection(ConnectionString))
          {
              SQLConnectionObj.Open();
              // A CommandTimeout of 0 lets the command run with no time limit.
              SqlCommand SQLCommandObj = new SqlCommand
              {
                  Connection = SQLConnectionObj,
                  CommandType = CommandType.Text,
                  CommandText = GlobalVariables.CheckRecordExists,
                  CommandTimeout = 0
              };
              // A null name is sent to the server as DBNull.
              SQLCommandObj.Parameters.Add(new SqlParameter("@IconKey", SqlDbType.VarChar)).Value = (object)ImageName ?? DBNull.Value;
              SqlDataReader SQLReaderObj = SQLCommandObj.ExecuteReader();
              int ordinal = SQLReaderObj.GetOrdinal("Count");
              if (SQLReaderObj.HasRows)
              {
                  SQLReaderObj.Read();
                  // The count is read through the Count alias. Any value above zero gives true,
                  // for example 2 when the key is stored twice.
                  return Convert.ToInt64(SQLReaderObj.GetValue(ordinal)) > 0;
              }
          }
          // Reached when the reader returns no rows.
          return false;
      }
      /// <summary>
      /// Method To Insert Icons to Database
      /// </summary>
      /// <param name="ConnectionString"></param>
      /// <param name="IconKey"></param>
      /// <param name="BinArray"></param>
      public void InsertIconsToDB(string ConnectionString,string IconKey,byte[] BinArray)
      {
          // Both timestamps are local time in 24-hour form with no leading zero on the hour, such
          // as 9:05:07. They are written into the SQL text, not passed as parameters.
          string InsQry = string.Format(GlobalVariables.InsertIconIntoDB, DateTime.Now.ToString("yyyy-MM-dd H:mm:ss"), DateTime.Now.ToString("yyyy-MM-dd H:mm:ss"));
          using (SqlConnection SQLConnectionObj = new SqlConnection(ConnectionString))
          {
              SQLConnectionObj.Open();
              SqlCommand SQLCommandObj = new SqlCommand
              {
                  Connection = SQLConnectionObj,
                  CommandType = CommandType.Text,
                  CommandText = InsQry,
                  CommandTimeout = 0
              };
              SQLCommandObj.Parameters.Add(new SqlParameter("@IconKey", SqlDbType.VarChar)).Value = IconKey;
              SQLCommandObj.Parameters.Add(new SqlParameter("@BlobImg", SqlDbType.VarBinary)).Value = BinArray;
              SQLCommandObj.ExecuteNonQuery();
          }
      }
    }//EoC
}
