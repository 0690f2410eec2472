/*
 * Runs SQL Server stored procedures by name with positional values, opening a new connection from
 * the ConnectionString app setting for each call. Command fills the procedure's parameters, in
 * order, from those values. GetParams supplies them: it derives them from the server once per
 * procedure name, caches them and hands out clones. ExecuteScalar and ExecuteNonQuery close their
 * connection before they return, while ExecuteReader leaves it open until the reader is closed.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Elbenor.Data
{
	public class SqlHelper
	{
		//derived parameters of each stored procedure, without @RETURN_VALUE
		private static Hashtable paramCache = Hashtable.Synchronized(new Hashtable());

		private SqlHelper() {}

		#region Helpers
		private static SqlConnection Connection()
		{ return new SqlConnection(ConfigurationManager.AppSettings["ConnectionString"]); }


		private static SqlCommand Command(SqlConnection conn, string procName, object[] values)
		{ SqlCommand cmd = new SqlCommand(procName, conn);
		  cmd.CommandType = CommandType.StoredProcedure;
		  SqlParameter[] param = GetParams(procName);
		  // The values must hold at least one entry for each derived parameter, in the procedure's
		  // order, and extra values are ignored. A SqlParameter passed in gives only its Value,
		  // and null is sent as DBNull.Value.
		  for(int i = 0; i < param.Length; i++)
		  { object value = (values[i] is SqlParameter) ? ((SqlParameter)values[i]).Value : values[i];
		    param[i].Value = (value == null) ? DBNull.Value : value;
		    cmd.Parameters.Add(param[i]);
		  }
		  return cmd;
		}
		#endregion


		public static SqlParameter[] GetParams(string procName)
		{ SqlParameter[] derived = (SqlParameter[])paramCache[procName];
		  if(derived == null)
		  { using(SqlConnection conn = Connection())
		    { SqlCommand cmd = new SqlCommand(procName, conn);
		      cmd.CommandType = CommandType.StoredProcedure;
		      conn.Open();
		      SqlCommandBuilder.DeriveParameters(cmd);
		      // The first derived parameter is @RETURN_VALUE, and removing it lets values[0] match
		      // the procedure's first declared parameter.
		      cmd.Parameters.RemoveAt(0);
		      derived = new SqlParameter[cmd.Parameters.Count];
		      cmd.Parameters.CopyTo(derived, 0);
		      // Clearing detaches the cached parameters from this command, since a SqlParameter
		      // can sit in only one parameter collection at a time.
		      cmd.Parameters.Clear();
		      paramCache[procName] = derived;
		    }
		  }

		  // Each caller gets clones, so setting their values and adding them to a command leave
		  // the cached set untouched.
		  SqlParameter[] copies = new SqlParameter[derived.Length];
		  for(int i = 0; i < derived.Length; i++)
		  { copies[i] = (SqlParameter)((ICloneable)derived[i]).Clone(); }
		  return copies;
		}


		public static object ExecuteScalar(string procName, params object[] values)
		{ using(SqlConnection conn = Connection())
		  { SqlCommand cmd = Command(conn, procName, values);
		    conn.Open();
		    return cmd.ExecuteScalar();
		  }
		}


		//the reader closes its connection when the caller closes it
		public static SqlDataReader ExecuteReader(string procName, params object[] values)
		{ SqlConnection conn = Connection();
		  SqlCommand cmd = Command(conn, procName, values);
		  conn.Open();
		  return cmd.ExecuteReader(CommandBehavior.CloseConnection);
		}


		public static int ExecuteNonQuery(string procName, params object[] values)
		{ using(SqlConnection conn = Connection())
		  { SqlCommand cmd = Command(conn, procName, values);
		    conn.Open();
		    return cmd.ExecuteNonQuery();
		  }
		}
	}
}
