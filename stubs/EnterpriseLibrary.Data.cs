// Replaces the library Microsoft.Practices.EnterpriseLibrary.Data, which no registry here serves.
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string sConnectionString, bool bIsConnectionString)
        {
            return new Database(sConnectionString);
        }
    }

    public class Database
    {
        private readonly string sConnectionString;

        public Database(string sConnectionString)
        {
            this.sConnectionString = sConnectionString;
        }

        /// <summary>
        /// Runs EXEC sProcedureName @p0, @p1, … with the values in order.
        /// </summary>
        public DataSet ExecuteDataSet(string sProcedureName, params object[] objValues)
        {
            // The library runs a stored-procedure command with parameters discovered from the
            // database, but this stub sends a text EXEC with positional @p0, @p1 values.
            SqlCommand objCommand = new SqlCommand("EXEC " + sProcedureName, new SqlConnection(this.sConnectionString));
            for (int i = 0; i < objValues.Length; i++)
            {
                objCommand.CommandText += (i == 0 ? " @p" : ", @p") + i;
                objCommand.Parameters.AddWithValue("@p" + i, objValues[i]);
            }
            DataSet objDataSet = new DataSet();
            new SqlDataAdapter(objCommand).Fill(objDataSet);
            return objDataSet;
        }
    }
}
