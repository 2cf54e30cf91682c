// Stand-in for Umbraco 4's umbraco.DataLayer: SQL Server is replaced by MariaDB, reached with MySqlConnector.
// Statements are handed on as written, but for the SQL Server built-ins the plug-in uses, rewritten for MariaDB.
using System;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace umbraco.DataLayer
{
    public interface IParameter
    {
        string ParameterName { get; }
        object Value { get; }
    }

    public interface IRecordsReader : IDisposable
    {
        bool Read();
        string GetString(string fieldName);
        int GetInt(string fieldName);
        bool GetBoolean(string fieldName);
    }

    public interface ISqlHelper
    {
        T ExecuteScalar<T>(string commandText, params IParameter[] parameters);
        IRecordsReader ExecuteReader(string commandText, params IParameter[] parameters);
        int ExecuteNonQuery(string commandText, params IParameter[] parameters);
        IParameter CreateParameter(string parameterName, object value);
    }

    public class MySqlHelper : ISqlHelper
    {
        // SQL Server built-in, MariaDB's equivalent
        static readonly string[,] Rewrites = {
            { @"GETDATE\(\)", "NOW()" },
            { @"DATEPART\(\s*dw\s*,", "DAYOFWEEK(" },
            { @"DATEPART\(\s*hh\s*,", "HOUR(" },
            { @"DATEPART\(\s*mi\s*,", "MINUTE(" },
            { @"scope_identity\(\)", "LAST_INSERT_ID()" },
            { @"IDENTITY\(1,1\)", "AUTO_INCREMENT" },
            { @"'%'\s*\+\s*(.+?)\s*\+\s*'%'", "CONCAT('%', $1, '%')" }
        };

        readonly string _connectionString;

        public MySqlHelper(string connectionString)
        {
            _connectionString = connectionString;
        }

        static string Rewrite(string commandText)
        {
            for (int i = 0; i < Rewrites.GetLength(0); i++)
                commandText = Regex.Replace(commandText, Rewrites[i, 0], Rewrites[i, 1], RegexOptions.IgnoreCase);
            return commandText;
        }

        public T ExecuteScalar<T>(string commandText, params IParameter[] parameters)
        {
            using (MySqlConnection connection = Open())
                return (T)Convert.ChangeType(Command(connection, commandText, parameters).ExecuteScalar(), typeof(T));
        }

        /// <summary>
        /// Reads all rows on a connection of its own, and holds none once they are read
        /// </summary>
        public IRecordsReader ExecuteReader(string commandText, params IParameter[] parameters)
        {
            DataTable table = new DataTable();
            using (MySqlConnection connection = Open())
            using (MySqlDataReader reader = Command(connection, commandText, parameters).ExecuteReader())
                table.Load(reader);
            return new RecordsReader(table);
        }

        public int ExecuteNonQuery(string commandText, params IParameter[] parameters)
        {
            using (MySqlConnection connection = Open())
                return Command(connection, commandText, parameters).ExecuteNonQuery();
        }

        public IParameter CreateParameter(string parameterName, object value)
        {
            return new Parameter(parameterName, value);
        }

        MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(_connectionString);
            connection.Open();
            return connection;
        }

        static MySqlCommand Command(MySqlConnection connection, string commandText, IParameter[] parameters)
        {
            MySqlCommand command = new MySqlCommand(Rewrite(commandText), connection);
            foreach (IParameter parameter in parameters)
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value);
            return command;
        }

        class Parameter : IParameter
        {
            public Parameter(string parameterName, object value)
            {
                ParameterName = parameterName;
                Value = value;
            }

            public string ParameterName { get; private set; }
            public object Value { get; private set; }
        }

        class RecordsReader : IRecordsReader
        {
            readonly DataTable _table;
            int _row = -1;

            public RecordsReader(DataTable table)
            {
                _table = table;
            }

            public bool Read()
            {
                return ++_row < _table.Rows.Count;
            }

            public string GetString(string fieldName)
            {
                return Convert.ToString(_table.Rows[_row][fieldName]);
            }

            public int GetInt(string fieldName)
            {
                return Convert.ToInt32(_table.Rows[_row][fieldName]);
            }

            public bool GetBoolean(string fieldName)
            {
                return Convert.ToBoolean(_table.Rows[_row][fieldName]);
            }

            /// <summary>
            /// Empty: the rows are already in memory and ExecuteReader has closed its connection,
            /// so there is nothing to release.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
