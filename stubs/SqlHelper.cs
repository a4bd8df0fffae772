// Stand-in for the SQL Server data-access helper (SqlHelper of the Data Access Application Block) that the
// service was written against: SQL Server cannot be had here, so each call runs the named stored procedure on
// MariaDB through MySqlConnector. Only the members the service calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MySqlConnector;

namespace SynoLia
{
    public static class SqlHelper
    {
        public static List<SqlParameter> Set_SQL_Parameters(string[] names, object[] values)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            for (int i = 0; i < names.Length; i++)
            {
                parameters.Add(new SqlParameter(names[i], values[i] ?? DBNull.Value));
            }
            return parameters;
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(connectionString, commandType, commandText, commandParameters, null, Fill);
        }

        public static DataSet ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(connectionString, CommandType.StoredProcedure, spName, null, parameterValues, Fill);
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(connectionString, commandType, commandText, commandParameters, null, cmd => cmd.ExecuteScalar());
        }

        public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(connectionString, CommandType.StoredProcedure, spName, null, parameterValues, cmd => cmd.ExecuteScalar());
        }

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(connectionString, commandType, commandText, commandParameters, null, cmd => cmd.ExecuteNonQuery());
        }

        public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(connectionString, CommandType.StoredProcedure, spName, null, parameterValues, cmd => cmd.ExecuteNonQuery());
        }

        // The rows are read in full, so the reader holds no connection open.
        public static DataTableReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return ExecuteDataset(connectionString, commandType, commandText, commandParameters).CreateDataReader();
        }

        public static DataTableReader ExecuteReader(string connectionString, string spName, params object[] parameterValues)
        {
            return ExecuteDataset(connectionString, spName, parameterValues).CreateDataReader();
        }

        private static DataSet Fill(MySqlCommand cmd)
        {
            DataSet ds = new DataSet();
            new MySqlDataAdapter(cmd).Fill(ds);
            return ds;
        }

        // Named parameters are passed by name (MySqlConnector matches "@Name" to the procedure's "Name");
        // plain values are given to the procedure's parameters in their declared order.
        private static T Run<T>(string connectionString, CommandType commandType, string commandText, SqlParameter[] commandParameters, object[] parameterValues, Func<MySqlCommand, T> execute)
        {
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = new MySqlCommand(commandText, conn))
            {
                conn.Open();
                cmd.CommandType = commandType;
                if (commandParameters != null)
                {
                    foreach (SqlParameter p in commandParameters)
                    {
                        // Only the name and value are copied into new MySqlParameters, so
                        // Direction is ignored. Unlike the Data Access Application Block, output
                        // parameter values are never written back to the caller's SqlParameter
                        // objects.
                        cmd.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
                    }
                    if (commandType == CommandType.StoredProcedure)
                    {
                        // A parameter the caller leaves out gets NULL, as a T-SQL parameter declared "= NULL" does.
                        MySqlCommand declared = new MySqlCommand(commandText, conn) { CommandType = CommandType.StoredProcedure };
                        MySqlCommandBuilder.DeriveParameters(declared);
                        foreach (MySqlParameter p in declared.Parameters)
                        {
                            if (!cmd.Parameters.Contains("@" + p.ParameterName) && !cmd.Parameters.Contains(p.ParameterName))
                            {
                                cmd.Parameters.AddWithValue(p.ParameterName, DBNull.Value);
                            }
                        }
                    }
                }
                if (parameterValues != null)
                {
                    MySqlCommandBuilder.DeriveParameters(cmd);
                    for (int i = 0; i < cmd.Parameters.Count; i++)
                    {
                        // Values fill the derived parameters by position: fewer values leave the
                        // rest NULL and extra values are dropped, where the Data Access
                        // Application Block's SqlHelper throws an ArgumentException when the
                        // counts differ.
                        cmd.Parameters[i].Value = i < parameterValues.Length ? (parameterValues[i] ?? DBNull.Value) : DBNull.Value;
                    }
                }
                return execute(cmd);
            }
        }
    }
}
