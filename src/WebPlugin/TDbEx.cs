/*
 * Wraps one OLE DB connection for running SQL text, stored procedures and single-value lookups.
 * Set strConn and call init before any other member, because every method uses the connection
 * created there. Methods that execute commands open the connection when it is closed and leave it
 * open, and no member here closes it. Each command joins transaction when one is set, so calls
 * between beginTransaction and endTransaction share it. Failures are rethrown as plain Exceptions
 * whose message includes the SQL text.
 */
using System;
using System.Data;
using System.Data.OleDb;
namespace WebPlugIn
{
	/// <summary>
	/// 操作数据库的类,需要定义 strConn,sql 
	/// </summary>
	public class TDbEx
	{
		/// <summary>
		/// Must be set before init; changing it later does not affect a connection that already
		/// exists.
		/// </summary>
		public string strConn;

		private OleDbConnection conn;
		/// <summary>
		/// Null outside a transaction; beginTransaction sets it and endTransaction clears it.
		/// </summary>
		public OleDbTransaction transaction;
		/// <summary>
		/// Optional message for the next parameterless doSqlSingleResult call, which uses it once.
		/// </summary>
		public string errorMessage="";
		/// <summary>
		/// Executes the sql property as a stored procedure name and returns the first column of the
		/// first row.
		/// </summary>
		public object doScalar()
		{
			if( conn.State==System.Data.ConnectionState.Closed )
				conn.Open();
			OleDbCommand cmd=new OleDbCommand(sql,conn);
			cmd.CommandType = System.Data.CommandType.StoredProcedure;
			if(transaction!=null)
				cmd.Transaction = transaction;
			try
			{
				return cmd.ExecuteScalar();
			}
			catch(Exception e)
			{
				throw new Exception("在TDb中执执行存储过程时发生错误\n存储过程为："+sql+"\n错误消息："+e.Message);
			}
		}
		public void doStoredProcedure( string spName)
		{
			if( conn.State==System.Data.ConnectionState.Closed )
				conn.Open();
			OleDbCommand cmd=new OleDbCommand(spName,conn);
			cmd.CommandType = System.Data.CommandType.StoredProcedure;

			// Commands join the open transaction only when beginTransaction was called;
			// endTransaction commits it.
			if(transaction!=null)
				cmd.Transaction = transaction;
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				throw new Exception("在TDb中执执行存储过程时发生错误\n"+"存储过程为："+spName+"\n错误消息："+e.Message);
			}
		}
		public DataTable getTable()
		{
			return getTable(sql);
		}
		/// <summary>
		/// Does not open the connection itself, because OleDbDataAdapter.Fill opens a closed
		/// connection for the fill and closes it again; within a transaction the connection is
		/// already open.
		/// </summary>
		public DataTable getTable( string sql )
		{			
			OleDbDataAdapter da=new OleDbDataAdapter();
			OleDbCommand sqlCommand1 = new OleDbCommand();
			sqlCommand1.Connection = conn;
			sqlCommand1.CommandText = sql;			
			if(transaction!=null)
				sqlCommand1.Transaction = transaction;
			da.SelectCommand=sqlCommand1;
			DataTable tb=new DataTable();
			try
			{
				da.Fill(tb);
			}
			catch(Exception e)
			{
				throw new Exception( "错误发生在 getTable.da.Fill(this)\n"+e.Message +"\n"+ sql+"\n" );
			}
			return tb;
		}
		public string fSql;
		public string sql
		{
			set{
				// Newlines and tabs become spaces and CR is removed, so multi-line SQL stays one
				// statement.
				fSql=value.Replace("\n"," ");
				fSql=fSql.Replace("\r","");
				fSql=fSql.Replace("\t"," ");
			} 
			get{ return fSql;}
		}		
		public void beginTransaction()
		{
			if( conn.State==System.Data.ConnectionState.Closed )
				conn.Open();
			transaction=conn.BeginTransaction();
		}
		public void endTransaction()
		{
			// Requires an earlier beginTransaction call, since transaction is used without a null
			// check.
			transaction.Commit();
			transaction=null;
		}		
		public void doSql()
		{
			doSqlNonQuery( sql );
		}
		public void init()
		{		
			conn=new OleDbConnection(strConn);
		}
		/// <summary>
		/// Returns the first cell as text; an empty result makes Rows[0] throw, and that error is
		/// rethrown together with the SQL.
		/// </summary>
		public String doSqlSingleResult( string sql0 )
		{
			String s;
			try
			{
				s=getTable(sql0).Rows[0][0].ToString();
			}
			catch ( Exception e )
			{
				throw new Exception("在TDb中执行单返回值sql语句时发生错误\nsql语句为：\n" + sql0 + "\n错误消息：\n"+e.Message);
			}				
			return s;
		}
		public void clearErrorMessage()
		{
			errorMessage = "";
		}
		/// <summary>
		/// Reads the first cell of the sql property's result; an empty table throws with the
		/// prepared message.
		/// </summary>
		public String doSqlSingleResult()
		{
			DataTable dt0=getTable(sql);
			// A custom errorMessage set beforehand is used once and then cleared, also when the
			// check throws.
			if(errorMessage=="")
				errorMessage="无法从表"+dt0.TableName+"中获取"+dt0.Columns[0].ColumnName+"\nsql语句为：\n"+sql;
			string message=errorMessage;
			clearErrorMessage();
			TToolsOther.checkTableNotNull( dt0, message );
			string s=dt0.Rows[0][0].ToString();
			return s;
		}
		/// <summary>
		/// Runs data-changing SQL text; doSql passes the sql property here.
		/// </summary>
		public void doSqlNonQuery( string sql0 )
		{			
			if( conn.State==System.Data.ConnectionState.Closed )
				conn.Open();
			OleDbCommand cmd = new OleDbCommand( sql0, conn );
			cmd.CommandType = System.Data.CommandType.Text;
			if(transaction!=null)
				cmd.Transaction = transaction;
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				throw new Exception("在执行增删改sql语句时发生错误\nsql语句为：" + sql0 + "\n错误消息："+e.Message);
			}
		}
	}
}
