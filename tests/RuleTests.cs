using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using C1.Win.C1TrueDBGrid;
using Example;
using XmlForm.XForm;
using Xunit;

namespace Tests
{
	/// <summary>
	/// 选择、合计、存取和布局所依赖的规则、分支和错误路径
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void SelectedRowIsRefusedOnlyWhenTheSameSheetHoldsIt()
		{
			DataTable sheet = new DataTable();
			sheet.Columns.Add("SaleOrderID");
			sheet.Columns.Add("ProductID");
			sheet.Rows.Add("SO1", "P01");
			DataTable query = new DataTable();
			query.Columns.Add("ProductID");
			DataRow p01 = query.Rows.Add("P01");
			DataRow p02 = query.Rows.Add("P02");
			Business.Query.Query q = new Business.Query.Query();
			Assert.False(q.IsSelectedRowValid(sheet, p01, "ProductID", "ProductID", "SaleOrderID", "SO1"));
			Assert.True(q.IsSelectedRowValid(sheet, p02, "ProductID", "ProductID", "SaleOrderID", "SO1"));
			Assert.True(q.IsSelectedRowValid(sheet, p01, "ProductID", "ProductID", "SaleOrderID", "SO2"));
			Assert.True(q.IsSelectedRowValid(sheet, p01, " ", "ProductID", "SaleOrderID", "SO1"));
			Assert.Throws<Exception>(() => q.IsSelectedRowValid(sheet, p01, "ProductID,ProductName", "ProductID", "SaleOrderID", "SO1"));
		}

		[Fact]
		public void FootersFollowRedRowsFormatsAndTheNumeratorOverDenominator()
		{
			Business.Query.Query q = Ui.OpenTests();
			C1TrueDBGrid g = Ui.Find<C1TrueDBGrid>(q, "dgMain");
			q.SetPercentFooter(g, "Rate", "Plan", "Done");
			Assert.Equal("25.00%", g.Columns["Rate"].FooterText);
			q.SumToFooter(g, "Done", "IsRed");
			Assert.Equal("40", g.Columns["Done"].FooterText);
			g.Columns["Done"].NumberFormat = "N1";
			q.SumToFooter(g, "Done", "");
			Assert.Equal(60m.ToString("N1"), g.Columns["Done"].FooterText);
			g.Columns["Plan"].NumberFormat = "Percent";
			q.AvgToFooter(g, "Plan");
			Assert.Equal("6666.6667%", g.Columns["Plan"].FooterText);
			q.Close();
		}

		[Fact]
		public void SheetWithoutStorehouseShowsOverallBalances()
		{
			DataSet ds = new DataSet();
			DataTable h = ds.Tables.Add("Order");
			h.PrimaryKey = new DataColumn[] { h.Columns.Add("OrderID") };
			h.Rows.Add("O1");
			DataTable d = ds.Tables.Add("Line");
			d.Columns.Add("OrderID");
			d.Columns.Add("ProductID");
			ds.Relations.Add(h.Columns["OrderID"], d.Columns["OrderID"]);
			Business.Query.Query q = Ui.Open(new XForm(null, null, null, null, ds, null, null), "SelectProduct");
			C1TrueDBGrid g = Ui.Find<C1TrueDBGrid>(q, "dgProduct");
			Assert.Equal(100m, g.Columns["BalQuantity"].CellValue(0));
			Assert.Equal(0m, g.Columns["BalQuantity"].CellValue(4));
			q.Close();
		}

		[Fact]
		public void FindBoxesOfATableJoinWithAndAndEmptyOnesAddNothing()
		{
			Business.Query.Query q = Ui.OpenTests();
			C1TrueDBGrid g = Ui.Find<C1TrueDBGrid>(q, "dgMain");
			Ui.Find<TextBox>(q, "tBName").Text = "甲";
			q.RefreshDataView("Main");
			Assert.Equal(2, g.Splits[0].Rows.Count);
			Ui.Find<TextBox>(q, "tBCode").Text = "K3";
			q.RefreshDataView("Main");
			Assert.Equal("(Name like '%甲%') AND (Code = 'K3')", q.DataSet.Tables["Main"].DefaultView.RowFilter);
			Assert.Single(g.Splits[0].Rows);
			q.Close();
		}

		[Fact]
		public void SaveWritesTheSheetAndTableEventsCanBeDetached()
		{
			SaleOrderSheet sheet = new SaleOrderSheet();
			Label total = Ui.Find<Label>(sheet, "lblTotal");
			DataTable d = sheet.DataSet.Tables["SaleOrderDetail"];
			sheet.RemoveAllTableRowEvents();
			d.Rows.Add("SO001", "P05", "成品柜", 2m, 800m);
			Assert.Equal("", total.Text);
			sheet.AddAllTableRowEvents();
			d.Rows[1]["Quantity"] = 3m;
			Assert.Equal("明细 2 行, 数量合计 8.00", total.Text);
			sheet.Save(false);
			SaleOrderSheet again = new SaleOrderSheet();
			Assert.Equal(3m, again.DataSet.Tables["SaleOrderDetail"].Select("ProductID='P05'")[0]["Quantity"]);
			again.DataSet.Tables["SaleOrderDetail"].Select("ProductID='P05'")[0].Delete();
			again.Save(false);
			Assert.Single(new SaleOrderSheet().DataSet.Tables["SaleOrderDetail"].Rows);
		}

		[Fact]
		public void SavedFormStyleIsAppliedWhenTheFormIsNextMade()
		{
			Business.Query.Query q = Ui.Open(new SaleOrderSheet(), "SelectCustomer");
			q.Bounds = new Rectangle(30, 40, 500, 321);
			q.SaveFormStyle(false);
			q.Close();
			string style = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelectCustomer.style");
			try
			{
				Assert.Equal(new Rectangle(30, 40, 500, 321), new Business.Query.Query(new SaleOrderSheet(), "SelectCustomer", SaleOrderSheet.Database, "Query.xsd", "SelectCustomer.xml").Bounds);
			}
			finally
			{
				File.Delete(style);
			}
		}
	}
}
