// Stand-in for the softphone host's data-access library (WebAccessDll). It runs the SQL it is
// given on MariaDB through MySqlConnector, with the connection string of appSettings key
// "WDAccess" in the running program's .config.
using System;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace WebAccessDll
{
    public class WDAccess
    {
        /// <summary>
        /// Returns the query's results, or null with the error text in strError.
        /// </summary>
        public DataSet ExecuteDataSet(string sql, ref string strError)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(ConfigurationManager.AppSettings["WDAccess"]))
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(sql, conn))
                {
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    return ds;
                }
            }
            catch (Exception e)
            {
                strError = e.Message;
                return null;
            }
        }
    }
}
