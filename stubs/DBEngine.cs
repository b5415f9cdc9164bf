// Stand-in for the platform's database engine (a plain replacement): it hands on to SQLite through
// Mono.Data.Sqlite, on the file it is given, and creates the tables of AppScheme.sql (copied beside
// the assemblies) where they are missing.
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace Dalvelia.Monitor.Frame
{
    public class DBEngine : IDBEngine
    {
        private SqliteConnection m_conn;

        public DBEngine(string file)
        {
            m_conn = new SqliteConnection("Data Source=" + file);
            m_conn.Open();
            ExecSQL(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppScheme.sql")));
        }
        /// <summary>
        /// 执行语句, 出错时抛出异常
        /// </summary>
        public void ExecSQL(string sql)
        {
            lock (m_conn)
            {
                using (SqliteCommand cmd = new SqliteCommand(sql, m_conn))
                    cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 查询, 出错时返回null
        /// </summary>
        public DataTable GetDataTable(string sql)
        {
            lock (m_conn)
            {
                try
                {
                    DataTable dt = new DataTable();
                    using (SqliteDataAdapter da = new SqliteDataAdapter(sql, m_conn))
                        da.Fill(dt);
                    return dt;
                }
                catch (SqliteException)
                {
                    return null;
                }
            }
        }
    }
}
