using System;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace XmlForm.DataAccessProxy
{
	/// <summary>
	/// 数据访问: MariaDB服务器上的查询与保存,数据库、用户和密码取自appSettings
	/// </summary>
	public class DataAccess
	{
		private static string ConnectionString(string HostName)
		{
			MySqlConnectionStringBuilder sb = new MySqlConnectionStringBuilder();
			sb.Server = HostName;
			sb.Database = ConfigurationManager.AppSettings["Database"];
			sb.UserID = ConfigurationManager.AppSettings["UserID"];
			sb.Password = ConfigurationManager.AppSettings["Password"];
			return sb.ConnectionString;
		}
		/// <summary>
		/// 执行Sql,结果放在名为TableName的表中
		/// </summary>
		/// <param name="HostName">数据库服务器</param>
		/// <param name="TableName">表名称</param>
		/// <param name="Sql">查询语句</param>
		public DataSet DataSetLoad(string HostName, string TableName, string Sql)
		{
			DataSet ds = new DataSet();
			using (MySqlConnection cn = new MySqlConnection(ConnectionString(HostName)))
			{
				new MySqlDataAdapter(Sql, cn).Fill(ds, TableName);
			}
			return ds;
		}
		/// <summary>
		/// 把表的改动写回数据库,命令由Sql生成,值作为参数传递
		/// </summary>
		/// <param name="HostName">数据库服务器</param>
		/// <param name="Sql">取表的查询语句</param>
		/// <param name="Table">有改动的表</param>
		public int Update(string HostName, string Sql, DataTable Table)
		{
			using (MySqlConnection cn = new MySqlConnection(ConnectionString(HostName)))
			{
				MySqlDataAdapter da = new MySqlDataAdapter(Sql, cn);
				new MySqlCommandBuilder(da);
				return da.Update(Table);
			}
		}
	}
}
