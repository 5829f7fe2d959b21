using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1TrueDBGrid;
using Example;
using XmlForm.XForm;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// 测试用: 像例子一样打开窗体,并像用户一样触发控件的事件
	/// </summary>
	static class Ui
	{
		public static Business.Query.Query Open(XForm Sheet, string QueryName)
		{
			Business.Query.Query q = new Business.Query.Query(Sheet, QueryName, SaleOrderSheet.Database, "Query.xsd", QueryName + ".xml");
			q.Show();
			return q;
		}
		/// <summary>
		/// 测试自己的布局Tests.xml,记录集由TestData给出
		/// </summary>
		public static Business.Query.Query OpenTests()
		{
			Business.Query.Query q = new Business.Query.Query(null, "Tests", null, TestData(), "Tests.xml", null);
			q.Show();
			return q;
		}
		public static T Find<T>(Control Form, string Name) where T : Control
		{
			return (T)Form.Controls.Find(Name, true)[0];
		}
		public static void Raise(Control Target, string OnEvent, EventArgs e)
		{
			typeof(Control).GetMethod(OnEvent, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Target, new object[] { e });
		}
		public static void Enter(TextBox Find, string Text)
		{
			Find.Text = Text;
			Raise(Find, "OnKeyPress", new KeyPressEventArgs('\r'));
		}
		/// <summary>
		/// 布局挂在表格FetchRowStyle上的处理给某行的风格
		/// </summary>
		public static Style Fetch(C1TrueDBGrid Grid, int Row)
		{
			FetchRowStyleEventArgs a = new FetchRowStyleEventArgs(Row);
			((FetchRowStyleEventHandler)typeof(C1TrueDBGrid).GetField("FetchRowStyle", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Grid))(Grid, a);
			return a.CellStyle;
		}
		public static DataSet TestData()
		{
			DataSet ds = new DataSet();
			Table(ds, "Main", "Code,Name,Plan,Done,Rate,IsRed", new object[] { "K1", "甲", 120m, 30m, null, false },
				new object[] { "K2", "乙", null, 10m, null, true }, new object[] { "K3", "甲乙", 80m, 20m, null, false });
			ds.Tables["Main"].PrimaryKey = new DataColumn[] { ds.Tables["Main"].Columns["Code"] };
			Table(ds, "Leaguer", "OutPoint,PayPoint", new object[] { -1m, 1m }, new object[] { 1m, -1m }, new object[] { 1m, 1m });
			Table(ds, "CS", "BuyAmount,PayAmount", new object[] { -1m, 1m }, new object[] { 1m, -1m }, new object[] { 1m, 1m });
			Table(ds, "CSTick", "BuyQuantity,PayQuantity", new object[] { -1m, 1m }, new object[] { 1m, -1m }, new object[] { 1m, 1m });
			Table(ds, "IDDefine", "DefineID,DefineName,BeginDigit,EndDigit", new object[] { "D1", "材质", 1, 2 },
				new object[] { "D2", "", 3, 4 }, new object[] { "D3", "颜色", 5, 6 });
			Table(ds, "IDContent", "DefineID,Code,ContentName", new object[] { "D1", "AB", "钢" }, new object[] { "D3", "R1", "红" },
				new object[] { "D2", "12", "大" }, new object[] { "D2", "12", "小" });
			Table(ds, "CustomerSale", "ProductID,item1,item2,item3", new object[] { "AB12R1", "", "", "" }, new object[] { "AB1", "", "", "" });
			return ds;
		}
		/// <summary>
		/// 建一个表,列的类型取该列第一个非空的值
		/// </summary>
		private static void Table(DataSet Ds, string Name, string Columns, params object[][] Rows)
		{
			DataTable t = Ds.Tables.Add(Name);
			string[] c = Columns.Split(',');
			for (int i = 0; i < c.Length; i++)
			{
				Type type = typeof(decimal);
				foreach (object[] r in Rows) if (r[i] != null) { type = r[i].GetType(); break; }
				t.Columns.Add(c[i], type);
			}
			foreach (object[] r in Rows) t.Rows.Add(r);
			t.AcceptChanges();
		}
	}
}
