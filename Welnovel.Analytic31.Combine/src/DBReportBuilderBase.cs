/*
 * Provides a base for report builders that write into a Firebird database file. A static helper
 * creates the database on first use from a gzip-compressed SQL script stored as a resource, and
 * stamps it with a fresh identifier. Two nested helpers prepare a parameterized INSERT and a
 * single-key DELETE on an open connection. Subclasses call EnsureDBExists before opening their own
 * connection, then build each command once and reuse it for every row.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Text;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;

namespace Welnovel.Analytic31.Combine.Calculations
{
  public class DBReportBuilderBase
  {
    /// <summary>
    /// Returns an empty string when the database file already exists or was created successfully,
    /// and the exception message otherwise, so callers treat any non-empty result as failure. An
    /// existing file is not opened, checked or altered here.
    /// </summary>
    protected static string EnsureDBExists(FbConnectionStringBuilder csb)
    {
      if (!File.Exists(csb.Database))
      {
        var dbFileInfo = new FileInfo(csb.Database);
        // Creating the missing folder first lets the database be created at a path whose directory
        // does not exist yet.
        if (!dbFileInfo.Directory.Exists)
        {
          dbFileInfo.Directory.Create();
        }
        try
        {
          // The empty file is created first. If a later step fails, the file is dropped again so
          // that the next call creates it anew.
          FbConnection.CreateDatabase(csb.ToString());
          using (var cn = new FbConnection(csb.ToString()))
          {
            var sr = ResourceUnpacker.TextArchiveReader(Properties.Resources.StreamBaseScript);
            var script = sr.ReadToEnd();
            sr.Close();
            //
            var fbScript = new FbScript(script);
            // The script is split into separate statements and run as one batch, so the schema
            // exists before any row is written.
            fbScript.Parse();
            var fbbe = new FbBatchExecution(cn);
            fbbe.AppendSqlStatements(fbScript);
            fbbe.Execute();
            //
            cn.Open();
            var propsInsertCommand = new FbInsertCommand(cn, "TBL_Props",
              "ID",
              "Val");
            // Each new database gets one TBL_Props row, DATABASE_ID, holding a new GUID, so two
            // files created with the same schema still differ.
            propsInsertCommand.Insert(
              "DATABASE_ID",
              Guid.NewGuid().ToString());
          }
        }
        catch (Exception ex)
        {
          if (File.Exists(csb.Database))
          {
            try
            {
              // Pools are cleared so that no pooled connection keeps the file in use while it is
              // dropped. Errors while dropping are ignored, so the message of the original failure
              // is the one returned.
              FbConnection.ClearAllPools();
              FbConnection.DropDatabase(csb.ToString());
            }
            catch
            {
            }
          }
          return ex.Message;
        }
      }
      return "";
    }
    //
    #region protected sealed class FbInsertCommand
    protected sealed class FbInsertCommand
    {
      public FbInsertCommand(FbConnection connection, string table, params string[] arguments)
      {
        argnames = new string[arguments.Length];
        //
        var columnList = new StringBuilder();
        var parameterList = new StringBuilder();
        for (int i = 0; i < arguments.Length; i++)
        {
          columnList.AppendFormat(i == 0 ? "{0}" : ",{0}", arguments[i]);
          parameterList.AppendFormat(i == 0 ? "{0}" : ",{0}", argnames[i] = "@" + arguments[i]);
        }
        //
        var cmdText = String.Format("INSERT INTO {0} ({1}) VALUES ({2})", table, columnList, parameterList);
        command = new FbCommand(cmdText, connection);
      }
      //
      public bool Insert(params object[] values)
      {
        // Values are matched to columns by position. A count mismatch returns false without
        // touching the database.
        if (values.Length != argnames.Length)
        {
          return false;
        }
        for (int i = 0; i < values.Length; i++)
        {
          command.Parameters.Add(argnames[i], values[i]);
        }
        command.ExecuteNonQuery();
        // Clearing the parameters after execution lets the same command be reused for the next
        // row.
        command.Parameters.Clear();
        return true;
      }
      //
      #region private readonly 
      private readonly string[] argnames;
      private readonly FbCommand command;
      #endregion
    }
    #endregion
    //
    #region protected sealed class FbDeleteCommand
    protected sealed class FbDeleteCommand
    {
      public FbDeleteCommand(FbConnection connection, string table, params string[] arguments)
      {
        argnames = new string[arguments.Length];
        //
        var columnList = new StringBuilder();
        var parameterList = new StringBuilder();
        for (int i = 0; i < arguments.Length; i++)
        {
          columnList.AppendFormat(i == 0 ? "{0}" : ",{0}", arguments[i]);
          parameterList.AppendFormat(i == 0 ? "{0}" : ",{0}", argnames[i] = "@" + arguments[i]);
        }
        //
        var cmdText = String.Format("DELETE FROM {0} WHERE {1} = {2}", table, columnList, parameterList);
        command = new FbCommand(cmdText, connection);
      }
      //
      public bool Execute(params object[] values)
      {
        // Returns false on a count mismatch. Otherwise it deletes the matching rows (none when
        // nothing matches) and clears the parameters so the command can be reused.
        if (values.Length != argnames.Length)
        {
          return false;
        }
        for (int i = 0; i < values.Length; i++)
        {
          command.Parameters.Add(argnames[i], values[i]);
        }
        command.ExecuteNonQuery();
        command.Parameters.Clear();
        return true;
      }
      //
      #region private readonly 
      private readonly string[] argnames;
      private readonly FbCommand command;
      #endregion
    }
    #endregion
  }
}
