using System;
using System.Configuration;
using System.Data;
using System.Windows.Forms;
using XmlForm.XForm;

namespace Example
{
	/// <summary>
	/// 例子: 销售订单表单,三个按钮打开查询窗体
	/// </summary>
	public class SaleOrderSheet : XForm
	{
		/// <summary>
		/// 数据库名称
		/// </summary>
		public static string Database = ConfigurationManager.AppSettings["Database"];

		public SaleOrderSheet()
			: base(null, "SaleOrder", Database, "SaleOrder.xsd", null, "SaleOrder.xml", null)
		{
		}
		[STAThread]
		static void Main()
		{
			Application.Run(new SaleOrderSheet());
		}
		/// <summary>
		/// 打开查询窗体: 选择物料到表体、选择客户到表头或库存报表
		/// </summary>
		/// <param name="QueryName">查询名称,也是其布局文件名</param>
		private void OpenQuery(string QueryName)
		{
			using (Business.Query.Query q = new Business.Query.Query(this, QueryName, Database, "Query.xsd", QueryName + ".xml"))
			{
				q.ShowDialog(this);
			}
		}
		/// <summary>
		/// 显示表体的行数和数量合计
		/// </summary>
		private void ShowTotal(object sender, EventArgs e)
		{
			DataTable t = DataSet.Tables["SaleOrderDetail"];
			Controls["lblTotal"].Text = "明细 " + t.Rows.Count + " 行, 数量合计 " + t.Compute("Sum(Quantity)", "");
		}
	}
}
