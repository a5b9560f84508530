// Stand-in for System.Data.OleDb, whose providers are Windows components that can't be had here
// (Mono's classes only throw NotImplementedException). Compiled into WebPlugin when not building
// on Windows, it has only the members that ClassPlugIn and TDbEx call and hands each call to
// MySqlConnector on MariaDB: the OLE DB connection string loses its Provider part, and each
// parameter binds by position to a '?' mark, as OLE DB binds them.
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal readonly MySqlConnection Connection;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            // Real OleDb needs the Provider keyword to pick a provider; this stub drops it and
            // hands every other keyword to MySqlConnector as it is.
            builder.Remove("Provider");
            Connection = new MySqlConnection(builder.ConnectionString);
        }

        public ConnectionState State
        {
            get { return Connection.State; }
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Close()
        {
            Connection.Close();
        }

        public OleDbTransaction BeginTransaction()
        {
            return new OleDbTransaction(Connection.BeginTransaction());
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public class OleDbTransaction
    {
        internal readonly MySqlTransaction Transaction;

        internal OleDbTransaction(MySqlTransaction transaction)
        {
            Transaction = transaction;
        }

        public void Commit()
        {
            Transaction.Commit();
        }

        public void Rollback()
        {
            Transaction.Rollback();
        }
    }

    public class OleDbCommand : IDisposable
    {
        internal readonly MySqlCommand Command = new MySqlCommand();
        private readonly OleDbParameterCollection parameters;

        public OleDbCommand()
        {
            parameters = new OleDbParameterCollection(Command);
        }

        public OleDbCommand(string cmdText, OleDbConnection connection) : this()
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public string CommandText
        {
            set { Command.CommandText = value; }
        }

        public CommandType CommandType
        {
            set { Command.CommandType = value; }
        }

        public OleDbConnection Connection
        {
            // Setting null throws NullReferenceException here, while a real OleDbCommand accepts a
            // null connection.
            set { Command.Connection = value.Connection; }
        }

        public OleDbTransaction Transaction
        {
            // As with Connection, a null transaction throws here, while real OleDb accepts it to
            // clear the transaction.
            set { Command.Transaction = value.Transaction; }
        }

        public OleDbParameterCollection Parameters
        {
            get { return parameters; }
        }

        public object ExecuteScalar()
        {
            return Command.ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            return Command.ExecuteNonQuery();
        }

        public void Dispose()
        {
            Command.Dispose();
        }
    }

    public class OleDbParameter
    {
        internal readonly MySqlParameter Parameter = new MySqlParameter();

        /// <summary>
        /// The name is not passed on: the parameter binds by its position.
        /// </summary>
        public OleDbParameter(string name, object value)
        {
            Parameter.Value = value;
        }
    }

    public class OleDbParameterCollection
    {
        private readonly MySqlCommand command;

        internal OleDbParameterCollection(MySqlCommand command)
        {
            this.command = command;
        }

        public OleDbParameter Add(OleDbParameter value)
        {
            command.Parameters.Add(value.Parameter);
            return value;
        }
    }

    public class OleDbDataAdapter : IDisposable
    {
        private readonly MySqlDataAdapter adapter = new MySqlDataAdapter();

        public OleDbCommand SelectCommand
        {
            set { adapter.SelectCommand = value.Command; }
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            return adapter.Fill(dataSet, srcTable);
        }

        public int Fill(DataTable dataTable)
        {
            return adapter.Fill(dataTable);
        }

        public void Dispose()
        {
            adapter.Dispose();
        }
    }
}
