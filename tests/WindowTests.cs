/*
 * xUnit tests that open the selection and query windows defined by layout names over a
 * SaleOrderSheet and drive them through the Ui helpers. They tick rows, filter, press buttons and
 * raise grid events, then read grid cells, footers, labels and row colours. The selection tests
 * also check which rows reach the sheet's DataSet. Most tests close the query they open, because
 * an open query stays registered in XForm.Sheets under its layout name.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Business.Controls;
using Business.Sys;
using C1.Win.C1TrueDBGrid;
using Example;
using XmlForm.XForm;
using Xunit;

namespace Tests
{
	/// <summary>
	/// 像例子一样打开选择和查询窗体并使用它们
	/// </summary>
	public class WindowTests
	{
		[Fact]
		public void OpenOverSheetShowsLoadedRowsAndCloseLeavesRegistry()
		{
			SaleOrderSheet sheet = new SaleOrderSheet();
			// Ui.Open returns the query built for the named layout. The registry lookup below
			// proves it is the same instance.
			Business.Query.Query q = Ui.Open(sheet, "SelectCustomer");
			Assert.Same(q, XForm.Sheets["SelectCustomer"]);
			Assert.Equal("北方机电", Ui.Find<C1TrueDBGrid>(q, "dgCustomer").Columns["CustomerName"].CellValue(1));
			q.Close();
			// Closing must remove the registry entry, or a later Open of the same name would find
			// a stale window.
			Assert.False(XForm.Sheets.ContainsKey("SelectCustomer"));
		}

		[Fact]
		public void TickedProductsAreCopiedIntoTheSheetOnce()
		{
			SaleOrderSheet sheet = new SaleOrderSheet();
			Business.Query.Query q = Ui.Open(sheet, "SelectProduct");
			C1TrueDBGrid g = Ui.Find<C1TrueDBGrid>(q, "dgProduct");
			Assert.Equal(40m, g.Columns["BalQuantity"].CellValue(0));
			Assert.Equal(2, Ui.Find<DatatreeView>(q, "tvProductType").Nodes.Count);
			// Ticking is done two ways, by double-clicking row 0 and by pressing Space on row 1.
			// The count label then reads 2.
			g.Row = 0;
			Ui.Raise(g, "OnDoubleClick", EventArgs.Empty);
			g.Row = 1;
			Ui.Raise(g, "OnKeyDown", new KeyEventArgs(Keys.Space));
			Assert.Equal("2", Ui.Find<Label>(q, "lBSelectedCount").Text);
			// Row 0 is ticked and row 2 is not. This shows that ticked rows are painted DodgerBlue
			// and others stay White.
			Assert.Equal(Color.DodgerBlue, Ui.Fetch(g, 0).BackColor);
			Assert.Equal(Color.White, Ui.Fetch(g, 2).BackColor);
			// OK copies the two ticked products into SaleOrderDetail and hides the query instead
			// of closing it. The sheet's total label then reports 2 rows and a quantity of 5.00.
			Ui.Find<Button>(q, "bBOK").PerformClick();
			DataTable d = sheet.DataSet.Tables["SaleOrderDetail"];
			Assert.Equal(2, d.Rows.Count);
			Assert.Equal(10m, d.Select("ProductID='P01'")[0]["Price"]);
			Assert.Equal("明细 2 行, 数量合计 5.00", Ui.Find<Label>(sheet, "lblTotal").Text);
			Assert.False(q.Visible);
		}

		[Fact]
		public void AllAndNoneTickWithinTheFilterAndCancelDropsTicks()
		{
			SaleOrderSheet sheet = new SaleOrderSheet();
			Business.Query.Query q = Ui.Open(sheet, "SelectProduct");
			// With the find box filtered, All ticks only the one visible product. Clearing the
			// filter and pressing All again gives all 5.
			Ui.Enter(Ui.Find<TextBox>(q, "tBFind"), "钢");
			Ui.Find<Button>(q, "bBAll").PerformClick();
			Assert.Equal(1, q.GetSelectedRecordsCount("Product"));
			Ui.Enter(Ui.Find<TextBox>(q, "tBFind"), "");
			Ui.Find<Button>(q, "bBAll").PerformClick();
			Assert.Equal("5", Ui.Find<Label>(q, "lBSelectedCount").Text);
			Ui.Find<Button>(q, "bBNone").PerformClick();
			Assert.Equal(0, q.GetSelectedRecordsCount("Product"));
			Ui.Find<Button>(q, "bBAll").PerformClick();
			// Cancel clears the ticks and adds nothing, so SaleOrderDetail keeps its single row.
			Ui.Find<Button>(q, "bBCancel").PerformClick();
			Assert.Equal(0, q.GetSelectedRecordsCount("Product"));
			Assert.Equal(1, sheet.DataSet.Tables["SaleOrderDetail"].Rows.Count);
			Assert.False(q.Visible);
		}

		[Fact]
		public void FindFiltersTheListOnEnter()
		{
			Business.Query.Query q = Ui.Open(new SaleOrderSheet(), "SelectProduct");
			C1TrueDBGrid g = Ui.Find<C1TrueDBGrid>(q, "dgProduct");
			Ui.Enter(Ui.Find<TextBox>(q, "tBFind"), "板");
			Assert.Equal(2, g.Splits[0].Rows.Count);
			// The single quote in this text must not break the filter expression. It simply
			// matches no rows.
			Ui.Enter(Ui.Find<TextBox>(q, "tBFind"), "o'clock");
			Assert.Empty(g.Splits[0].Rows);
			q.Close();
		}

		[Fact]
		public void PriceButtonCyclesThePriceColumns()
		{
			Business.Query.Query q = Ui.Open(new SaleOrderSheet(), "SelectProduct");
			C1TrueDBGrid g = Ui.Find<C1TrueDBGrid>(q, "dgProduct");
			Button b = Ui.Find<Button>(q, "bBPrice");
			// LastSalePrice is set through the type, so it is shared between tests. Zeroing it
			// fixes where the caption cycle starts.
			Sheet.LastSalePrice = 0;
			b.PerformClick();
			Assert.Equal("价格1", b.Text);
			Assert.True(g.Splits[0].DisplayColumns["Price1"].Visible);
			Assert.False(g.Splits[0].DisplayColumns["Price2"].Visible);
			// With one click already made, four more (five in all) end on the recent-price caption
			// with Price4 hidden.
			for (int i = 0; i < 4; i++) b.PerformClick();
			Assert.Equal("最近价格", b.Text);
			Assert.False(g.Splits[0].DisplayColumns["Price4"].Visible);
			q.Close();
		}

		[Fact]
		public void ChosenCustomerGoesIntoTheHeader()
		{
			SaleOrderSheet sheet = new SaleOrderSheet();
			Business.Query.Query q = Ui.Open(sheet, "SelectCustomer");
			C1TrueDBGrid g = Ui.Find<C1TrueDBGrid>(q, "dgCustomer");
			// Row 2 starts red. Pressing Enter on it turns its text white.
			Assert.Equal(Color.Red, Ui.Fetch(g, 2).ForeColor);
			g.Row = 2;
			Ui.Raise(g, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.Equal(Color.White, Ui.Fetch(g, 2).ForeColor);
			// OK then takes the current row, not the one Enter was pressed on, so row 1 (C02) is
			// written to the header.
			g.Row = 1;
			Ui.Find<Button>(q, "bBOK").PerformClick();
			DataRow h = sheet.DataSet.Tables["SaleOrder"].Rows[0];
			Assert.Equal("C02", h["CustomerID"]);
			Assert.Equal("北方机电", h["CustomerName"]);
		}

		[Fact]
		public void ClearButtonSendsTextToTheFindBox()
		{
			Business.Query.Query q = Ui.Open(new SaleOrderSheet(), "SelectProduct");
			TextBox f = Ui.Find<TextBox>(q, "tBFind");
			Ui.Enter(f, "P03");
			Ui.Find<Button>(q, "bBClear").PerformClick();
			Assert.Equal("", f.Text);
			Assert.Equal(5, Ui.Find<C1TrueDBGrid>(q, "dgProduct").Splits[0].Rows.Count);
			q.Close();
		}

		[Fact]
		public void ReportFootersTotalAverageAndPercent()
		{
			Business.Query.Query q = Ui.Open(new SaleOrderSheet(), "ProductAccount");
			C1TrueDBGrid g = Ui.Find<C1TrueDBGrid>(q, "dgProductAccount");
			C1TrueDBGrid d = Ui.Find<C1TrueDBGrid>(q, "dgProductAccountDetail");
			Assert.Equal("140.00", g.Columns["InQuantity"].FooterText);
			Assert.Equal("20.4545%", g.Columns["Rate"].FooterText);
			Assert.Equal("120.00", d.Columns["Quantity"].FooterText);
			// The average price is compared only by its leading digits because its decimal does
			// not end.
			Assert.StartsWith("8.666", d.Columns["Price"].FooterText);
			// SumToText over Quantity, with the IsRed column, gives the same 120 as the detail
			// footer, in "N" format.
			Assert.Equal(120m.ToString("N"), q.SumToText(d, "Quantity", "IsRed"));
			Assert.Equal("3", q.RecordCount(g));
			q.Close();
		}

		[Fact]
		public void ReversalRowsAreRed()
		{
			Business.Query.Query q = Ui.Open(new SaleOrderSheet(), "ProductAccount");
			C1TrueDBGrid g = Ui.Find<C1TrueDBGrid>(q, "dgProductAccount");
			// In the account grid only row 0 is black. Rows 1 and 2 and detail row 2 are shown red
			// as reversal rows.
			Assert.Equal(Color.Black, Ui.Fetch(g, 0).ForeColor);
			Assert.Equal(Color.Red, Ui.Fetch(g, 1).ForeColor);
			Assert.Equal(Color.Red, Ui.Fetch(g, 2).ForeColor);
			Assert.Equal(Color.Red, Ui.Fetch(Ui.Find<C1TrueDBGrid>(q, "dgProductAccountDetail"), 2).ForeColor);
			q.Close();
			q = Ui.OpenTests();
			// Each grid in the test layout has rows 0 and 1 red and row 2 black.
			foreach (string n in new string[] { "dgLeaguer", "dgCS", "dgCSTick" })
			{
				C1TrueDBGrid t = Ui.Find<C1TrueDBGrid>(q, n);
				Assert.Equal(Color.Red, Ui.Fetch(t, 0).ForeColor);
				Assert.Equal(Color.Red, Ui.Fetch(t, 1).ForeColor);
				Assert.Equal(Color.Black, Ui.Fetch(t, 2).ForeColor);
			}
			q.Close();
		}

		[Fact]
		public void RadioPairSwitchesBetweenTableAndDetail()
		{
			Business.Query.Query q = Ui.Open(new SaleOrderSheet(), "ProductAccount");
			Ui.Find<RadioButton>(q, "rbProductAccountDetail").PerformClick();
			Assert.False(Ui.Find<C1TrueDBGrid>(q, "dgProductAccount").Visible);
			Assert.True(Ui.Find<C1TrueDBGrid>(q, "dgProductAccountDetail").Visible);
			Assert.False(Ui.Find<Label>(q, "lBProductAccountTitle").Visible);
			Ui.Find<RadioButton>(q, "rbProductAccount").PerformClick();
			Assert.True(Ui.Find<C1TrueDBGrid>(q, "dgProductAccount").Visible);
			Assert.True(Ui.Find<Label>(q, "lBProductAccountTitle").Visible);
			Assert.Equal("3", Ui.Find<Label>(q, "lblRecordCount").Text);
			q.Close();
		}

		[Fact]
		public void CaptionsComeFromTheLayoutAndTheBarcodeDefinitions()
		{
			Business.Query.Query q = Ui.Open(new SaleOrderSheet(), "ProductAccount");
			Assert.Equal("入库数量", Ui.Find<C1TrueDBGrid>(q, "dgProductAccount").Columns["InQuantity"].Caption);
			q.Close();
			q = Ui.OpenTests();
			C1TrueDBGrid g = Ui.Find<C1TrueDBGrid>(q, "dgCustomerSale");
			// item2 is hidden before the caption change. It then keeps its own name as caption and
			// stays hidden, while item1 gets a caption from the barcode definitions.
			g.Splits[0].DisplayColumns["item2"].Visible = false;
			q.ChangeMuliReportCaption(g);
			Assert.Equal("材质", g.Columns["item1"].Caption);
			Assert.Equal("item2", g.Columns["item2"].Caption);
			Assert.False(g.Splits[0].DisplayColumns["item2"].Visible);
			// ChangeMuliReportCode rewrites the CustomerSale cells. The hidden item2 becomes
			// empty, and row 1's item3 is empty too.
			q.ChangeMuliReportCode(g);
			DataTable s = q.DataSet.Tables["CustomerSale"];
			Assert.Equal("钢", s.Rows[0]["item1"]);
			Assert.Equal("", s.Rows[0]["item2"]);
			Assert.Equal("红", s.Rows[0]["item3"]);
			Assert.Equal("钢", s.Rows[1]["item1"]);
			Assert.Equal("", s.Rows[1]["item3"]);
			q.Close();
		}

		[Fact]
		public void LocatesTheParentsRowInASharedDataSet()
		{
			// The parent is built straight from Ui.TestData() instead of through Ui.Open. The
			// query then shares the parent's DataSet rather than loading its own.
			XForm parent = new XForm(null, null, null, null, Ui.TestData(), null, null);
			Business.Query.Query q = new Business.Query.Query(parent, "Tests.xml");
			Assert.Same(parent.DataSet, q.DataSet);
			q.LocalParentTable("K2");
			Assert.Equal(1, Ui.Find<C1TrueDBGrid>(q, "dgMain").Row);
			// An unknown key leaves the grid on row 1, where K2 put it.
			q.LocalParentTable("K9");
			Assert.Equal(1, Ui.Find<C1TrueDBGrid>(q, "dgMain").Row);
			// The row is added to the parent's table. Because the DataSet is shared, the query
			// finds K0 at row 3 with no reload.
			parent.DataSet.Tables["Main"].Rows.Add("K0", "丙", null, null, null, false);
			q.LocalParentTable("K0");
			Assert.Equal(3, Ui.Find<C1TrueDBGrid>(q, "dgMain").Row);
		}

		[Fact]
		public void FindsAGridByItsTable()
		{
			Business.Query.Query q = Ui.Open(new SaleOrderSheet(), "ProductAccount");
			C1TrueDBGrid old = new C1TrueDBGrid();
			Assert.Same(Ui.Find<C1TrueDBGrid>(q, "dgProductAccountDetail"), q.GetTDBGrid("ProductAccountDetail", q, old));
			// GetTDBGrid returns the grid bound to the named table. When no grid matches, as for
			// Product here, it returns the fallback passed in.
			Assert.Same(old, q.GetTDBGrid("Product", q, old));
			q.Close();
		}

		[Fact]
		public void LayoutSetsTheRateExpression()
		{
			Business.Query.Query q = Ui.Open(new SaleOrderSheet(), "ProductAccount");
			// The layout gives Rate as an expression, so the first account row reads 0.25 without
			// any value being set.
			Assert.Equal(0.25m, q.DataSet.Tables["ProductAccount"].Rows[0]["Rate"]);
			q.Close();
		}
	}
}
