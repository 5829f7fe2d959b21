/*
 * Implements a selection and query form on top of XQuery. It shows the form's DataSet in
 * C1TrueDBGrid grids and copies chosen rows back into a parent XForm. One group of helpers changes
 * what is shown: it toggles control visibility by name prefix, colors rows in FetchRowStyle
 * handlers, and writes totals, averages or percentages into column footers by walking split 0's
 * rows. SetupQuery is the only shown code that fills the private SheetTableName, QueryTableName,
 * SheetID, SheetIDColumnName and SubFKColumnName fields, so it has to run before the output
 * methods that read them. Selection lives in an IsSelected column of the query table: SelectRecord
 * and SelectAllTableRecords set it, and OutSelectedRecordsToSpecDetailTable reads it. Both output
 * paths suspend the parent form's row events while they copy values, restore them in a finally
 * block, and then recalculate the listed sheet columns.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using C1.Win.C1TrueDBGrid;
using Business.Sys;
using Business.Controls;
using System.Text .RegularExpressions ;
using System.Resources;
using XmlForm.XForm;
using XmlForm.XQuery;

namespace Business.Query
{
	/// <summary>
	/// Query 的摘要说明。
	/// </summary>
    public class Query : XmlForm.XQuery.XQuery
	{
        /// <summary>
        /// 此Query表所对应的表单表名称
        /// </summary>
        private string SheetTableName;
        /// <summary>
        /// 此Query表名称
        /// </summary>
        private string QueryTableName;
        /// <summary>
        /// 获取此Query表所对应的表单的ID.
        /// </summary>
        private string SheetID;
        /// <summary>
        /// 获取此Query表所对应的表单表的表头ID列名称
        /// </summary>
        private string SheetIDColumnName;
        /// <summary>
        /// 获取此Query表所对应的表单表的表体外键列名称
        /// </summary>
        private string SubFKColumnName;
        ///<summary>
        ///设计器所要求的成分
        ///</summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Each constructor overload adds no setup of its own and passes its arguments straight to
        /// the XQuery constructor with the same parameter order.
        /// </summary>
        public Query()
		{
		}
        public Query(XForm ParentSheet, string XmlName)
            : base(ParentSheet, XmlName)
        {
        }
        public Query(XForm ParentSheet, string SheetName, string DatabaseName, string XmlName)
            : base(ParentSheet,  SheetName,  DatabaseName,  XmlName)
        {
        }
        public Query(XForm ParentSheet, string SheetName, string DatabaseName, string XsdName, string XmlName)
            : base(ParentSheet, SheetName, DatabaseName, XsdName, XmlName)
        {
        }
        public Query(string XsdName, XForm ParentSheet, string SheetName, string DatabaseName, string XmlName)
            : base(XsdName, ParentSheet, SheetName, DatabaseName, XmlName)
        {
        }
        public Query(XForm ParentSheet, string SheetName, string DatabaseName, string XsdName, string XmlName, string RptName)
            : base(ParentSheet, SheetName, DatabaseName, XsdName, XmlName,RptName)
        {
        }
        public Query(XForm ParentSheet, string SheetName, string DatabaseName, DataSet ds, string XmlName, string RptName)
            : base(ParentSheet, SheetName, DatabaseName, ds, XmlName, RptName)
        {
        }
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only when disposing is true. That is the explicit
			// Dispose path, not finalization, so managed objects are not touched from a finalizer.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			// The base class is disposed after this class's components, whether disposing is true
			// or false.
			base.Dispose( disposing );
		}
		#region 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Query));
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(616, 477);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Query";
        }

        #endregion
        /// <summary>
        /// 档案选择窗体退出事件
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        protected override void Exit(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The form's entry in the shared XForm.Sheets collection is removed by its SheetName,
            // so a later lookup by that name no longer finds this form. A null SheetName skips the
            // removal.
            if (SheetName != null)
            {
                XForm.Sheets.Remove(SheetName);
            }

            // The form style is saved on exit only when the SaveFormStyleAsk system option reads
            // true. Otherwise nothing is persisted here.
            if (SysOption.GetBoolOption("SaveFormStyleAsk"))
            {
                SaveFormStyle(true);
            }
        }
        /// <summary>
        /// 控制表的显示
        /// </summary>
        /// <param name="bf">档案选择窗体</param>
        /// <param name="TableName">表的名称</param>
        /// <param name="RadioChecked">该RadioButton是否被选择</param>
        /// <param name="lb">显示选择表的记录数</param>
        public void ChangeTableStyle(Control bf, string TableName, bool RadioChecked, Control lb)
        {
            if (bf == null) { return; }
            if (TableName == null) { return; }
            // The untrimmed name without the Detail suffix is kept for the recursive call. Each
            // nested level then trims and appends Detail exactly once. Passing the changed
            // TableName instead would turn Sale into SaleDetailDetail one level down.
            string OrgTableName = TableName;
            TableName = TableName.Trim();
            string cName = bf.Name;
            if (!RadioChecked)
            {
                // When the radio button is not checked, the detail table is targeted. For example,
                // Sale becomes SaleDetail, and every match below compares against that name.
                TableName += "Detail";
            }
            if (bf.HasChildren)
            {
                foreach (Control c in bf.Controls)
                {
                    // Grids are matched by their exact DataMember: the matching grid is shown and
                    // every other grid is hidden. Grids are not searched for nested controls,
                    // because the recursive call sits only in the non-grid branch.
                    if (c.GetType() == typeof(C1TrueDBGrid) || c.GetType().IsSubclassOf(typeof(C1TrueDBGrid)))
                    {
                        C1TrueDBGrid tdb = (C1TrueDBGrid)c;
                        if (tdb.DataMember == TableName)
                        {
                            tdb.Visible = true;
                            if (lb != null)
                            {
                                if (lb.GetType() == typeof(Label) || lb.GetType().IsSubclassOf(typeof(Label)))
                                {
                                    // The label gets the row count of split 0 of the visible grid.
                                    // If several grids share the DataMember, the last one in
                                    // control order sets the text.
                                    lb.Text = tdb.Splits[0].Rows.Count.ToString();
                                }
                            }
                        }
                        else
                        {
                            tdb.Visible = false;
                        }
                    }
                    else
                    {
                        if (c.GetType() == typeof(ComboBox) || c.GetType().IsSubclassOf(typeof(ComboBox)))
                        {
                            ComboBox cb = (ComboBox)c;
                            // Combo boxes use prefix matching on cB followed by the table name.
                            // With TableName Sale, cBSaleDate and cBSaleDetailType both stay
                            // visible, while cBBuyDate is hidden. Controls without the cB prefix
                            // are left as they are.
                            if (cb.Name.StartsWith("cB"))
                            {
                                // The length check comes before Substring because Substring throws
                                // when the name is shorter than the prefix. Names too short to
                                // hold the prefix are hidden instead.
                                if (cb.Name.Length >= 2 + TableName.Length)
                                {
                                    if (cb.Name.Substring(0, 2 + TableName.Length) == "cB" + TableName)
                                    {
                                        cb.Visible = true;
                                    }
                                    else
                                    {
                                        cb.Visible = false;
                                    }
                                }
                                else
                                {
                                    cb.Visible = false;
                                }
                            }
                        }
                        // Labels whose names start with lB follow the same prefix rule. sumlB
                        // names do not start with lB, so the two label checks never claim the same
                        // control.
                        if (c.GetType() == typeof(Label) || c.GetType().IsSubclassOf(typeof(Label)))
                        {
                            Label lable = (Label)c;
                            if (lable.Name.StartsWith("lB"))
                            {
                                if (lable.Name.Length >= 2 + TableName.Length)
                                {
                                    if (lable.Name.Substring(0, 2 + TableName.Length) == "lB" + TableName)
                                    {
                                        lable.Visible = true;
                                    }
                                    else
                                    {
                                        lable.Visible = false;
                                    }
                                }
                                else
                                {
                                    lable.Visible = false;
                                }
                            }
                        }
                        // Summary labels use the five-character sumlB prefix. For Sale,
                        // sumlBSaleAmount is shown and sumlBBuyAmount is hidden.
                        if (c.GetType() == typeof(Label) || c.GetType().IsSubclassOf(typeof(Label)))
                        {
                            Label lable = (Label)c;
                            if (lable.Name.StartsWith("sumlB"))
                            {
                                if (lable.Name.Length >= 5 + TableName.Length)
                                {
                                    if (lable.Name.Substring(0, 5 + TableName.Length) == "sumlB" + TableName)
                                    {
                                        lable.Visible = true;
                                    }
                                    else
                                    {
                                        lable.Visible = false;
                                    }
                                }
                                else
                                {
                                    lable.Visible = false;
                                }
                            }
                        }
                        // Text boxes use the tB prefix with the same show-or-hide rule.
                        if (c.GetType() == typeof(TextBox) || c.GetType().IsSubclassOf(typeof(TextBox)))
                        {
                            TextBox t = (TextBox)c;
                            if (t.Name.StartsWith("tB"))
                            {
                                if (t.Name.Length >= 2 + TableName.Length)
                                {
                                    if (t.Name.Substring(0, 2 + TableName.Length) == "tB" + TableName)
                                    {
                                        t.Visible = true;
                                    }
                                    else
                                    {
                                        t.Visible = false;
                                    }
                                }
                                else
                                {
                                    t.Visible = false;
                                }
                            }
                        }
                        // Buttons use the bB prefix with the same show-or-hide rule.
                        if (c.GetType() == typeof(Button) || c.GetType().IsSubclassOf(typeof(Button)))
                        {
                            Button b = (Button)c;
                            if (b.Name.StartsWith("bB"))
                            {
                                if (b.Name.Length >= 2 + TableName.Length)
                                {
                                    if (b.Name.Substring(0, 2 + TableName.Length) == "bB" + TableName)
                                    {
                                        b.Visible = true;
                                    }
                                    else
                                    {
                                        b.Visible = false;
                                    }
                                }
                                else
                                {
                                    b.Visible = false;
                                }
                            }
                        }
                        // Every non-grid child is searched in turn, so controls inside panels and
                        // group boxes are reached at any depth.
                        ChangeTableStyle(c, OrgTableName, RadioChecked, lb);
                    }
                }
            }
        }
        /// <summary>
        /// 本站定位在父窗体的当前行
        /// </summary>
        /// <param name="SheetID">表单ID</param>
        public void LocalParentTable(object SheetID)
        {
            // Each guard returns silently: a null ID, no main table name, or no binding for the
            // main table in this form's BindingContext all leave the position unchanged.
            if (SheetID == null) { return; }
            if (MainTableName == null) { return; }
            if (!BindingContext.Contains(this.DataSet, this.MainTableName))
            {
                return;
            }
            DataView dv = new DataView(this.DataSet.Tables[this.MainTableName]);
            // ApplyDefaultSort sorts the view by the table's primary key, which Find needs. A
            // table without a primary key gives no usable sort for Find.
            dv.ApplyDefaultSort = true;
            // Find searches the view sorted by primary key and returns -1 when there is no match.
            // The row found there becomes current at its own place in the binding's list.
            int MRec = dv.Find(SheetID);
            if (MRec == -1)
            {
                return;
            }
            // The new DataView and the bound list may order rows differently. For that reason the
            // matching DataRow is found by reference in the currency manager's list, and its index
            // becomes Position. If the row is not in the bound list, for example because of a
            // filter, Position is not changed.
            CurrencyManager cmAuto = (CurrencyManager)BindingContext[this.DataSet, this.MainTableName];
            for (int i = 0; i < cmAuto.Count; i++)
            {
                if (((DataRowView)cmAuto.List[i]).Row == dv[MRec].Row)
                {
                    cmAuto.Position = i;
                }
            }
        }
        /// <summary>
        /// 红色冲单红色显示状态
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        public void RedRowStyle(object sender, FetchRowStyleEventArgs e)
        {
            try
            {
                C1.Win.C1TrueDBGrid.C1TrueDBGrid source = (C1.Win.C1TrueDBGrid.C1TrueDBGrid)sender;
                // DBNull is tested first because Convert.ToBoolean throws on DBNull. A null IsRed
                // leaves the row's style as it was, and only a true value paints the row text red.
                if (source.Columns["IsRed"].CellValue(e.Row).GetType() != typeof(DBNull))
                {
                    if (Convert.ToBoolean(source.Columns["IsRed"].CellValue(e.Row)))
                    {
                        e.CellStyle.ForeColor = Color.Red;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 物料往来红色冲单红色显示状态
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void ProductAccountRedRowStyle(object sender, FetchRowStyleEventArgs e)
        {
            try
            {
                C1.Win.C1TrueDBGrid.C1TrueDBGrid source = (C1.Win.C1TrueDBGrid.C1TrueDBGrid)sender;
                // The row turns red when InQuantity is negative. A null value is skipped, and any
                // exception, such as a missing column, is swallowed by the empty catch so the row
                // keeps its default style.
                if (source.Columns["InQuantity"].CellValue(e.Row).GetType() != typeof(DBNull))
                {
                    if (Convert.ToDecimal(source.Columns["InQuantity"].CellValue(e.Row)) < decimal.Zero)
                    {
                        e.CellStyle.ForeColor = Color.Red;
                    }
                }
                if (source.Columns["OutQuantity"].CellValue(e.Row).GetType() != typeof(DBNull))
                {
                    // OutQuantity is read only when the row is not already red. For example,
                    // InQuantity -5 makes the row red and OutQuantity is never converted. With
                    // InQuantity 5 and OutQuantity -2, the second test makes it red.
                    if (e.CellStyle.ForeColor != Color.Red)
                    {
                        if (Convert.ToDecimal(source.Columns["OutQuantity"].CellValue(e.Row)) < decimal.Zero)
                        {
                            e.CellStyle.ForeColor = Color.Red;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 会员往来余额红色显示状态
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void LeaguerAccountRedRowStyle(object sender, FetchRowStyleEventArgs e)
        {
            try
            {
                C1.Win.C1TrueDBGrid.C1TrueDBGrid source = (C1.Win.C1TrueDBGrid.C1TrueDBGrid)sender;
                // The same rule applies to points: a negative OutPoint, or else a negative
                // PayPoint, paints the row red. A failed conversion of OutPoint ends the handler
                // before PayPoint is checked.
                if (source.Columns["OutPoint"].CellValue(e.Row).GetType() != typeof(DBNull))
                {
                    if (Convert.ToDecimal(source.Columns["OutPoint"].CellValue(e.Row)) < decimal.Zero)
                    {
                        e.CellStyle.ForeColor = Color.Red;
                    }
                }
                if (source.Columns["PayPoint"].CellValue(e.Row).GetType() != typeof(DBNull))
                {
                    if (e.CellStyle.ForeColor != Color.Red)
                    {
                        if (Convert.ToDecimal(source.Columns["PayPoint"].CellValue(e.Row)) < decimal.Zero)
                        {
                            e.CellStyle.ForeColor = Color.Red;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 客商往来红色冲单红色显示状态
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void CSAccountRedRowStyle(object sender, FetchRowStyleEventArgs e)
        {
            try
            {
                C1.Win.C1TrueDBGrid.C1TrueDBGrid source = (C1.Win.C1TrueDBGrid.C1TrueDBGrid)sender;
                // BuyAmount and PayAmount are tested one after the other, with no already-red
                // check, so both are converted on every row. Either one below zero makes the row
                // red.
                if (source.Columns["BuyAmount"].CellValue(e.Row).GetType() != typeof(DBNull))
                {
                    if (Convert.ToDecimal(source.Columns["BuyAmount"].CellValue(e.Row)) < decimal.Zero)
                    {
                        e.CellStyle.ForeColor = Color.Red;
                    }
                }
                if (source.Columns["PayAmount"].CellValue(e.Row).GetType() != typeof(DBNull))
                {
                    if (Convert.ToDecimal(source.Columns["PayAmount"].CellValue(e.Row)) < decimal.Zero)
                    {
                        e.CellStyle.ForeColor = Color.Red;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 客商往来红色冲单红色显示状态
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void CSTickAccountRedRowStyle(object sender, FetchRowStyleEventArgs e)
        {
            try
            {
                C1.Win.C1TrueDBGrid.C1TrueDBGrid source = (C1.Win.C1TrueDBGrid.C1TrueDBGrid)sender;
                // BuyQuantity and PayQuantity are tested the same way: a negative value in either
                // column paints the row red.
                if (source.Columns["BuyQuantity"].CellValue(e.Row).GetType() != typeof(DBNull))
                {
                    if (Convert.ToDecimal(source.Columns["BuyQuantity"].CellValue(e.Row)) < decimal.Zero)
                    {
                        e.CellStyle.ForeColor = Color.Red;
                    }
                }
                if (source.Columns["PayQuantity"].CellValue(e.Row).GetType() != typeof(DBNull))
                {
                    if (Convert.ToDecimal(source.Columns["PayQuantity"].CellValue(e.Row)) < decimal.Zero)
                    {
                        e.CellStyle.ForeColor = Color.Red;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 选择物料显示状态
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void SelectProductFetchRowStyle(object sender, FetchRowStyleEventArgs e)
        {
            try
            {
                C1.Win.C1TrueDBGrid.C1TrueDBGrid source = (C1.Win.C1TrueDBGrid.C1TrueDBGrid)sender;
                // IsSelected equal to 1 gives white text on DodgerBlue, and any other number gives
                // black on white. A DBNull IsSelected makes Convert.ToInt32 throw, so the catch
                // leaves the style the grid supplied.
                if (Convert.ToInt32(source.Columns["IsSelected"].CellValue(e.Row)) == 1)
                {
                    e.CellStyle.BackColor = Color.DodgerBlue;
                    e.CellStyle.ForeColor = Color.White;
                }
                else
                {
                    e.CellStyle.BackColor = Color.White;
                    e.CellStyle.ForeColor = Color.Black;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 选择档案显示状态
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void SelectSheetFetchRowStyle(object sender, FetchRowStyleEventArgs e)
        {
            try
            {
                C1.Win.C1TrueDBGrid.C1TrueDBGrid source = (C1.Win.C1TrueDBGrid.C1TrueDBGrid)sender;
                if (Convert.ToInt32(source.Columns["IsSelected"].CellValue(e.Row)) == 1)
                {
                    e.CellStyle.BackColor = Color.DodgerBlue;
                    e.CellStyle.ForeColor = Color.White;
                }
                else
                {
                    // An unselected row first gets a white background, then red or black text from
                    // IsRed. If IsRed is DBNull, the conversion throws after the background is
                    // set, so only the text color keeps the grid's value.
                    e.CellStyle.BackColor = Color.White;
                    if (Convert.ToBoolean(source.Columns["IsRed"].CellValue(e.Row)))
                    {
                        e.CellStyle.ForeColor = Color.Red;
                    }
                    else
                    {
                        e.CellStyle.ForeColor = Color.Black;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 将记录集内的某列合并后显示在底部
        /// </summary>
        /// <param name="ctdg">一个表格控件</param>
        /// <param name="ColumnsName">受影响的列名称列表</param>
        /// <param name="RedFieldName">红色冲单列名称</param>
        public void SumToFooter(C1TrueDBGrid ctdg, string ColumnsName, string RedFieldName)
        {
            // ColumnsName is a comma-separated list, and each column is summed and formatted on
            // its own. The try sits inside the loop, so a missing or non-numeric column skips only
            // that column's footer.
            string[] strc = ColumnsName.Split(',');
            if (RedFieldName != null) RedFieldName = RedFieldName.Trim();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            foreach (string s in strc)
            {
                try
                {
                    string ColumnName = s.Trim();
                    // The count comes from split 0's rows, and CellValue is read by row index from
                    // 0 to count-1. The total therefore covers the rows the grid holds, not the
                    // underlying table.
                    int r = ctdg.Splits[0].Rows.Count;
                    decimal SumValue = 0;
                    for (int i = 0; i < r; i++)
                    {
                        // DoEvents runs once per cell, so the window keeps painting during long
                        // sums. Other UI events can also run in the middle of a sum.
                        Application.DoEvents();
                        if (ctdg.Columns[ColumnName].CellValue(i).GetType() == typeof(DBNull))
                        {
                            continue;
                        }
                        // Rows flagged true in RedFieldName count negatively. For example, values
                        // 100, 30 (red) and 50 give 100 - 30 + 50 = 120. A null or blank
                        // RedFieldName, or a null flag cell, leaves the sign positive.
                        Int32 rf = 1;
                        if (RedFieldName != null && RedFieldName != "" && ctdg.Columns[RedFieldName].CellValue(i).GetType() != typeof(DBNull) && Convert.ToBoolean(ctdg.Columns[RedFieldName].CellValue(i)))
                        {
                            rf = -1;
                        }
                        SumValue += rf * Convert.ToDecimal(ctdg.Columns[ColumnName].CellValue(i));
                    }
                    string iFormat = "";
                    // The column format Percent is replaced by an explicit pattern that multiplies
                    // by 100 and keeps two to four decimals. For example, 0.256 shows as 25.60%
                    // and 0.12345 as 12.345%.
                    if (ctdg.Columns[ColumnName].NumberFormat == "Percent")
                    {
                        iFormat = "{0:0.00##%}";
                    }
                    else
                    {
                        // Any other NumberFormat is inserted as the format specifier. A format
                        // string that string.Format rejects throws and is swallowed, so that
                        // column's footer stays unchanged.
                        iFormat = "{0:" + ctdg.Columns[ColumnName].NumberFormat + "}";
                    }
                    ctdg.Columns[ColumnName].FooterText = string.Format(iFormat, SumValue);
                }
                catch
                {
                }
            }
            // The grid is refreshed once, after all footers are written, and the wait cursor set
            // at the start is then cleared.
            ctdg.Refresh();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Averages a comma-separated list of columns into their footers. Unlike SumToFooter, no
        /// reversal sign is applied.
        /// </summary>
        public void AvgToFooter(C1TrueDBGrid ctdg, string ColumnName)
        {
            string[] strc = ColumnName.Split(',');
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            foreach (string s in strc)
            {
                try
                {
                    string sColumnName = s.Trim();
                    int r = ctdg.Splits[0].Rows.Count;
                    decimal SumValue = 0;
                    for (int i = 0; i < r; i++)
                    {
                        Application.DoEvents();
                        if (ctdg.Columns[sColumnName].CellValue(i).GetType() == typeof(DBNull))
                        {
                            continue;
                        }
                        // Null cells add nothing to the sum, but the divisor below is still the
                        // full row count. For example, 10, null and 20 give 30 / 3 = 10, not 15.
                        SumValue += Convert.ToDecimal(ctdg.Columns[sColumnName].CellValue(i));
                    }
                    string iFormat = "";
                    if (ctdg.Columns[sColumnName].NumberFormat == "Percent")
                    {
                        iFormat = "{0:0.00##%}";
                    }
                    else
                    {
                        iFormat = "{0:" + ctdg.Columns[sColumnName].NumberFormat + "}";
                    }
                    // With zero rows the sum stays 0 and is formatted as the footer without
                    // dividing.
                    if (r != 0) { SumValue /= r; }
                    ctdg.Columns[sColumnName].FooterText = string.Format(iFormat, SumValue);
                }
                catch
                {
                }
            }
            ctdg.Refresh();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// 设置最后一列为前列已选定百分比
        /// </summary>
        /// <param name="ctdg">一个表格控件</param>
        /// <param name="FColumnName">计算结果列,百分比无格式</param>
        /// <param name="DColumnName">T/S分母列</param>
        /// <param name="RColumnName">T/S分子列</param>
        public void SetPercentFooter(C1.Win.C1TrueDBGrid.C1TrueDBGrid ctdg, string FColumnName, string DColumnName, string RColumnName)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            if (ctdg == null) return;
            // This is an exact type test, so a grid subclass returns here, unlike the
            // subclass-aware checks in the other methods.
            if (ctdg.GetType() != typeof(C1TrueDBGrid)) return;
            if (FColumnName == null || FColumnName.Trim() == "") return;
            if (RColumnName == null || RColumnName.Trim() == "") return;
            if (DColumnName == null || DColumnName.Trim() == "") return;
            try
            {
                int r = ctdg.Splits[0].Rows.Count;
                decimal dd = 0;
                decimal rd = 0;
                for (int i = 0; i < r; i++)
                {
                    Application.DoEvents();
                    // A row counts toward the ratio only when both the denominator and numerator
                    // cells are non-null. A row with only one value adds to neither sum.
                    if (ctdg.Columns[DColumnName].CellValue(i).GetType() == typeof(DBNull))
                    {
                        continue;
                    }
                    if (ctdg.Columns[RColumnName].CellValue(i).GetType() == typeof(DBNull))
                    {
                        continue;
                    }
                    rd += Convert.ToDecimal(ctdg.Columns[RColumnName].CellValue(i));
                    dd += Convert.ToDecimal(ctdg.Columns[DColumnName].CellValue(i));
                }
                // The footer is the sum of RColumnName (numerator) divided by the sum of
                // DColumnName (denominator), over rows where both are non-null. For example, 30
                // done of 120 planned is shown as 25.00%. A zero denominator leaves the existing
                // footer unchanged.
                if (dd == 0) return;
                ctdg.Columns[FColumnName].FooterText = string.Format("{0:0.00##%}", rd / dd);
            }
            catch
            {
            }
            // The refresh and cursor reset run after the ratio attempt, whether it succeeded or
            // threw into the empty catch.
            ctdg.Refresh();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// 将记录集内的某列合并后显示在底部
        /// </summary>
        /// <param name="con">一个表格控件</param>
        /// <param name="ColumnName">受影响的列名称</param>
        /// <param name="RedFieldName">红色冲单列名称</param>
        /// <returns>合计值</returns>
        public string SumToText(C1TrueDBGrid con, string ColumnName, string RedFieldName)
        {
            // Returns an empty string for a null grid or column name, and also when any step below
            // throws.
            if (con == null || ColumnName == null)
            {
                return "";
            }
            if (RedFieldName != null) RedFieldName = RedFieldName.Trim();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                ColumnName = ColumnName.Trim();
                // The row count comes from the currency manager for this form's DataSet and the
                // grid's DataMember, not from split 0. This assumes the grid is bound to
                // this.DataSet.
                int r = con.BindingContext[this.DataSet, con.DataMember].Count;
                decimal SumValue = 0;
                for (int i = 0; i < r; i++)
                {
                    if (con.Columns[ColumnName].CellValue(i).GetType() == typeof(DBNull))
                    {
                        continue;
                    }
                    Int32 rf = 1;
                    // Rows flagged true in RedFieldName subtract, as in SumToFooter. For example,
                    // 200 plus 50 flagged red gives 150.
                    if (RedFieldName != null && RedFieldName != "" && con.Columns[RedFieldName].CellValue(i).GetType() != typeof(DBNull) && Convert.ToBoolean(con.Columns[RedFieldName].CellValue(i)))
                    {
                        rf = -1;
                    }
                    SumValue += rf * Convert.ToDecimal(con.Columns[ColumnName].CellValue(i));
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                // The N format uses the current culture's group separators and two decimals. For
                // example, 1234.5 becomes 1,234.50 under an English culture.
                return SumValue.ToString("N");
            }
            catch
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return "";
            }
        }

        /// <summary>
        /// 修改多视图的列显示
        /// </summary>
        /// <param name="TDGrid">表格控件控件</param>
        /// <param name="colfiled">表达式</param>
        /// <param name="colText">表达式结果</param>
        public void RepairColumnText(C1TrueDBGrid TDGrid, string colfiled, string colText)
        {
            // Sets the caption of the first column whose DataField equals the trimmed name
            // exactly, with case-sensitive matching. If no column matches, nothing changes.
            if (TDGrid == null || colfiled == null || colText == null) return;
            colfiled = colfiled.Trim();
            foreach (C1DataColumn c in TDGrid.Columns)
            {
                if (c.DataField == colfiled)
                {
                    c.Caption = colText;
                    break;
                }
            }
        }
        /// <summary>
        /// 多视图条码中文显示
        /// </summary>
        /// <param name="tdb">可显示多视图条码的的表格控件控件或表格控件控件的派生控件,不可为null</param>
        public void ChangeMuliReportCaption(C1TrueDBGrid tdb)
        {
            if (tdb == null) return;
            try
            {
                if (tdb.GetType() != typeof(C1TrueDBGrid) && !tdb.GetType().IsSubclassOf(typeof(C1TrueDBGrid))) return;
                if (!this.DataSet.Tables.Contains("IDDefine")) return;
                // Row i of IDDefine names the grid column item followed by i+1. For example, row 0
                // with DefineName Color captions item1 as Color and makes it visible. Blank names
                // leave their column untouched.
                for (int i = 0; i < this.DataSet.Tables["IDDefine"].Rows.Count; i++)
                {
                    string cc = this.DataSet.Tables["IDDefine"].Rows[i]["DefineName"].ToString().Trim();
                    if (cc == null || cc == "")
                    {
                        continue;
                    }
                    else
                    {
                        // A missing itemN column throws here. The catch then skips the remaining
                        // IDDefine rows and the Refresh.
                        tdb.Columns["item" + Convert.ToString(i + 1)].Caption = cc;
                        tdb.Splits[0].DisplayColumns["item" + Convert.ToString(i + 1)].Visible = true;
                    }
                }
                tdb.Refresh();
            }
            catch
            {
            }
        }
        /// <summary>
        /// 多视图条码显示编码名称
        /// </summary>
        /// <param name="tdb">可显示多视图条码的的表格控件控件或表格控件控件的派生控件,不可为null</param>
        public void ChangeMuliReportCode(C1TrueDBGrid tdb)
        {
            if (tdb == null) return;
            try
            {
                if (tdb.GetType() != typeof(C1TrueDBGrid) && !tdb.GetType().IsSubclassOf(typeof(C1TrueDBGrid))) return;
                if (!this.DataSet.Tables.Contains("IDDefine")) return;
                if (!this.DataSet.Tables.Contains("IDContent")) return;
                if (!this.DataSet.Tables.Contains("CustomerSale")) return;
                // Each CustomerSale row's ProductID is cut into segments described by IDDefine.
                // Each segment is looked up in IDContent, and the found name is written into that
                // row's itemN column.
                for (int i = 0; i < this.DataSet.Tables["CustomerSale"].Rows.Count; i++)
                {
                    string CompareID = this.DataSet.Tables["CustomerSale"].Rows[i]["ProductID"].ToString().Trim();
                    if (CompareID == null || CompareID == "")
                    {
                        continue;
                    }
                    for (int j = 0; j < this.DataSet.Tables["IDDefine"].Rows.Count; j++)
                    {
                        int BeginDigit = Convert.ToInt32(this.DataSet.Tables["IDDefine"].Rows[j]["BeginDigit"]);
                        int EndDigit = Convert.ToInt32(this.DataSet.Tables["IDDefine"].Rows[j]["EndDigit"]);
                        string DefineID = this.DataSet.Tables["IDDefine"].Rows[j]["DefineID"].ToString().Trim();
                        // Once a definition's EndDigit is past the end of the ID, the remaining
                        // definitions are skipped for this product and the next CustomerSale row
                        // is processed.
                        if (CompareID.Length < EndDigit)
                        {
                            break;
                        }
                        else
                        {
                            // BeginDigit and EndDigit are 1-based and inclusive. For ProductID
                            // 0102035 with BeginDigit 3 and EndDigit 4, Substring(2, 2) gives 02.
                            string Code = CompareID.Substring(BeginDigit - 1, (EndDigit - BeginDigit + 1));
                            DataRow[] c = this.DataSet.Tables["IDContent"].Select("DefineID = '" + DefineID + "' And Code = '" + Code + "'");
                            // Only a single IDContent match is used. No match or several matches
                            // leave the itemN cell unchanged.
                            if (c.Length != 1)
                            {
                                continue;
                            }
                            // The name is written into the DataSet row itself, so the row becomes
                            // a pending change of the query data rather than only a display
                            // caption.
                            this.DataSet.Tables["CustomerSale"].Rows[i]["item" + Convert.ToString(j + 1)] = c[0]["ContentName"].ToString().Trim();
                        }
                    }
                }
                tdb.Refresh();
            }
            catch
            {
            }
        }
        /// <summary>
        /// 记录计数
        /// </summary>
        /// <param name="cdbg">表格控件</param>
        /// <returns>记录数</returns>
        public string RecordCount(C1TrueDBGrid cdbg)
        {
            // A null grid yields null, not an empty string. Otherwise the count is split 0's row
            // count as text.
            if (cdbg == null)
            {
                return null;
            }
            return cdbg.Splits[0].Rows.Count.ToString() ;
        }
        #region 供其它窗体调用的公共函数

        #region 选择物料
        /// <summary>
        /// 选择物料窗体装入事件
        /// </summary>
        private void SelectProductLoad(DatatreeView datatreeView, C1TrueDBGrid QueryDBGrid)
        {
            if (datatreeView == null || QueryDBGrid == null) return;
            try
            {
                // The parent sheet's current edits are saved before balances are loaded into the
                // product list.
                if (ParentSheet != null) ParentSheet.Save(false);
                // Balances are refreshed only when not running remotely and only when the Product
                // table has a BalQuantity column to receive them.
                if (!Business.Sys.Version.IsRemoting && DataSet.Tables["Product"].Columns.Contains("BalQuantity"))
                {
                    XmlForm.DataAccessProxy.DataAccess DA = new XmlForm.DataAccessProxy.DataAccess();
                    string cmd = "";
                    // If the parent's main table has StorehouseID, balances come from
                    // StorehouseBalance for the storehouse on the parent's current row. Single
                    // quotes in that ID are doubled to stay inside the SQL string literal.
                    // Otherwise ProductBalance is used.
                    if (ParentSheet.DataSet.Tables[ParentSheet.MainTableName].Columns.Contains("StorehouseID"))
                    {
                        BindingManagerBase cm = ParentSheet.BindingContext[ParentSheet.DataSet, ParentSheet.MainTableName];
                        DataRowView pDataRowView = (DataRowView)cm.Current;
                        string thisStorehouseID = pDataRowView["StorehouseID"].ToString();
                        cmd = "select ProductID, BalQuantity from StorehouseBalance Where StorehouseID='" + thisStorehouseID.Replace("'", "''") + "'";
                    }
                    else cmd = "select ProductID, BalQuantity from ProductBalance";
                    // The query result is merged into an empty DataSet under the table name
                    // Product. ProductID is then made its primary key.
                    DataSet ds = new DataSet();
                    ds.Merge(DA.DataSetLoad(Business.Sys.User.HostName, "Product", cmd));
                    DataColumn[] pkc = new DataColumn[1];
                    pkc[0] = ds.Tables["Product"].Columns["ProductID"];
                    ds.Tables["Product"].PrimaryKey = pkc;
                    foreach (DataRow dr in DataSet.Tables["Product"].Rows)
                    {
                        // Every product first gets a balance of 0. Products missing from the
                        // balance result, or whose balance is null, therefore show 0 rather than a
                        // stale value.
                        dr["BalQuantity"] = 0;
                        if (ds.Tables["Product"].Rows.Count > 0)
                        {
                            DataRow[] drs = ds.Tables["Product"].Select("ProductID ='" + dr["ProductID"].ToString() + "'");
                            if (drs != null && drs.Length > 0)
                            {
                                if (drs[0]["BalQuantity"] != null && drs[0]["BalQuantity"].GetType() != typeof(DBNull))
                                    dr["BalQuantity"] = drs[0]["BalQuantity"];
                            }
                        }
                    }
                }
            }
            catch (System.Exception err)
            {
                // A failure shows only a warning. The tree and grid below still repaint and take
                // focus, because they sit outside the try.
                System.Windows.Forms.MessageBox.Show(err.Message, "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            //初始化树型菜单控件
            datatreeView.DatatreeViewPaint();
            QueryDBGrid.Refresh();
            QueryDBGrid.Focus();
        }
        /// <summary>
        /// 选择物料窗体装入事件
        /// </summary>
        private void SelectProductOutLoad(DatatreeView datatreeView, C1TrueDBGrid QueryDBGrid)
        {
            // Unlike SelectProductLoad, this load path saves nothing and fetches no balances. It
            // only paints the tree and focuses the grid, and any error is shown as a warning.
            if (datatreeView == null || QueryDBGrid == null) return;
            try
            {
                //初始化树型菜单控件
                datatreeView.DatatreeViewPaint();
                QueryDBGrid.Refresh();
                QueryDBGrid.Focus();
            }
            catch (System.Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        public void Find_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Only the Enter key refreshes the Product view. If the sender's Tag holds a grid of
            // exactly the C1TrueDBGrid type, focus moves to it. Errors are ignored.
            if (e.KeyChar == '\r')
            {
                try
                {
                    this.RefreshDataView("Product");
                    Control ctl = (Control)sender;
                    object m = ctl.Tag;
                    if (m != null && m.GetType() == typeof(C1TrueDBGrid))
                    {
                        C1TrueDBGrid ctdb = (C1TrueDBGrid)m;
                        ctdb.Focus();
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// 客商选择物料窗体中选择价格按钮按钮的响应函数
        /// </summary>
        /// <param name="QueryDBGrid">表格控件</param>
        /// <param name="btnChoice">按钮</param>
        private void ChoicePrice(C1TrueDBGrid QueryDBGrid, Button btnChoice, string txtPrice1, string txtPrice2, string txtPrice3, string txtPrice4, string txtLastPrice)
        {
            // The shared Sheet.LastSalePrice cycles 0, 1, 2, 3, 4 and back to 0 on each call, for
            // example (4 + 1) % 5 = 0. It advances before the null check, so a call with a null
            // grid or button still moves the cycle.
            Sheet.LastSalePrice = (Sheet.LastSalePrice + 1) % 5;
            if (QueryDBGrid == null || btnChoice == null) return;

            try
            {
                // Mode 0 hides all four price columns and labels the button with txtLastPrice.
                // Mode n shows and allows resizing of only column Price n, and labels the button
                // with the matching txtPrice text.
                switch (Sheet.LastSalePrice)
                {
                    case 0:
                        btnChoice.Text = txtLastPrice;
                        QueryDBGrid.Splits[0].DisplayColumns["Price1"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price1"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price2"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price2"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price3"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price3"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price4"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price4"].AllowSizing = false;
                        break;
                    case 1:
                        btnChoice.Text = txtPrice1;
                        QueryDBGrid.Splits[0].DisplayColumns["Price1"].Visible = true;
                        QueryDBGrid.Splits[0].DisplayColumns["Price1"].AllowSizing = true;
                        QueryDBGrid.Splits[0].DisplayColumns["Price2"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price2"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price3"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price3"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price4"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price4"].AllowSizing = false;
                        break;
                    case 2:
                        btnChoice.Text = txtPrice2;
                        QueryDBGrid.Splits[0].DisplayColumns["Price1"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price1"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price2"].Visible = true;
                        QueryDBGrid.Splits[0].DisplayColumns["Price2"].AllowSizing = true;
                        QueryDBGrid.Splits[0].DisplayColumns["Price3"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price3"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price4"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price4"].AllowSizing = false;
                        break;
                    case 3:
                        btnChoice.Text = txtPrice3;
                        QueryDBGrid.Splits[0].DisplayColumns["Price1"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price1"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price2"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price2"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price3"].Visible = true;
                        QueryDBGrid.Splits[0].DisplayColumns["Price3"].AllowSizing = true;
                        QueryDBGrid.Splits[0].DisplayColumns["Price4"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price4"].AllowSizing = false;
                        break;
                    case 4:
                        btnChoice.Text = txtPrice4;
                        QueryDBGrid.Splits[0].DisplayColumns["Price1"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price1"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price2"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price2"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price3"].Visible = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price3"].AllowSizing = false;
                        QueryDBGrid.Splits[0].DisplayColumns["Price4"].Visible = true;
                        QueryDBGrid.Splits[0].DisplayColumns["Price4"].AllowSizing = true;
                        break;
                }
            }
            catch
            {
            }
        }
        #endregion
        #region 档案选择
        /// <summary>
        /// 供风格窗体调用的公共函数
        /// </summary>
        public void SelectProductClose()
        {
            // RejectChanges undoes every pending edit to the query table, including IsSelected
            // flags and balances written on load, before the form closes.
            DataSet.Tables[this.QueryTableName].RejectChanges();
            this.Close();
            // The message queue is processed twice after Close, so messages posted by closing are
            // handled before this method returns.
            Application.DoEvents();
            Application.DoEvents();
        }
        /// <summary>
        /// 在某个记录集(QueryTableName)中选中的记录是否能向某个表(SheetTable)集中插入
        /// 默认返回true,用户可以override该方法以实现特殊的验证
        /// </summary>
        /// <param name="SheetTable">表名称</param>
        /// <param name="SelectedRow">当前选中的记录</param>
        /// <param name="SheetTableUniqueColumns">表名的表的唯一列列表</param>
        /// <param name="QueryTableUniqueColumns">记录集的与上面的列对应的列</param>
        /// <param name="SubFKColumnName">表名的表的与表头的关联列名称</param>
        /// <param name="SheetID">表名所对应的表单的ID值</param>
        /// <returns>是否合法</returns>
        public virtual bool IsSelectedRowValid(DataTable SheetTable, DataRow SelectedRow,
            string QueryTableUniqueColumns, string SheetTableUniqueColumns, string SubFKColumnName, string SheetID)
        {
            // A null or blank unique-column list means no duplicate check, so every selected row
            // is allowed.
            if (SheetTableUniqueColumns == null || QueryTableUniqueColumns == null)
            {
                return true;
            }
            if (SheetTableUniqueColumns.Trim() == "" || QueryTableUniqueColumns.Trim() == "")
            {
                return true;
            }
            string[] s = SheetTableUniqueColumns.Split(',');
            string[] q = QueryTableUniqueColumns.Split(',');

            if (s.Length == 0)
            {
                return true;
            }

            // The two lists pair columns by position, so different lengths throw and abort the
            // copy that called this.
            if (s.Length != q.Length)
            {
                throw new Exception("唯一列定义不合法");
            }

            string sc;
            string qc;
            bool bRepeat = true;
            // Only sheet rows whose SubFKColumnName equals SheetID are compared, meaning the
            // detail rows of the current document.
            DataRow[] sdr = SheetTable.Select(SubFKColumnName + "='" + SheetID + "'");
            foreach (DataRow dr in sdr)
            {
                bRepeat = true;
                // A sheet row counts as a duplicate when every paired column has the same string
                // value, and comparison stops at the first difference. For example, with ProductID
                // on both sides, an existing row P01 blocks a selected P01. Pairs whose columns
                // are missing are skipped rather than counted as a difference.
                for (int i = 0; i < s.Length && bRepeat != false; i++)
                {
                    sc = s[i].Trim();
                    qc = q[i].Trim();
                    if (SheetTable.Columns.Contains(sc) && SelectedRow.Table.Columns.Contains(qc))
                    {
                        bRepeat = dr[sc].ToString() == SelectedRow[qc].ToString();
                    }
                }
                if (bRepeat)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// 设置给SelectedRow的某些列赋予等同与该记录在表QueryTable中对应列不同的特殊值
        /// 可以Override这个函数,以完成复杂的过程
        /// 注意:SelectedRow=QueryTable中的选定的记录,此时它还没有加到表单中
        ///      可以做出修改
        /// </summary>
        /// <param name="SheetID">表单的ID值</param>
        /// <param name="NewRow">选中的记录</param>
        public virtual void OtherValue(string SheetID, DataRow NewRow) { }

        /// <summary>
        /// 强制执行计算列然后重新计算某个表的某些列
        /// </summary>
        /// <param name="SheetTable">表名称</param>
        /// <param name="FieldsNameList">要重新计算的列名列表</param>
        /// <param name="SubFKColumnName">表名的表的与表头的关联列名称</param>
        /// <param name="SheetID">表名所对应的表单的ID值</param>
        private void RecalculateSheetTable(DataTable SheetTable, string FieldsNameList, string SubFKColumnName, string SheetID)
        {
            // A null or blank field list leaves the table untouched.
            if (FieldsNameList == null) return;
            if (FieldsNameList.Trim() == "") return;
            string fields = FieldsNameList.Trim();
            string[] s = fields.Split(',');
            string sc;
            DataRow[] sdr = SheetTable.Select(SubFKColumnName + "='" + SheetID + "'");
            foreach (DataRow dr in sdr)
            {
                dr.BeginEdit();
                for (int i = 0; i < s.Length; i++)
                {
                    sc = s[i].Trim();
                    if (SheetTable.Columns.Contains(sc))
                    {
                        // Assigning a column its own value inside BeginEdit and EndEdit raises the
                        // table's column-change events for the listed columns. Handlers, such as
                        // those keeping dependent values, can then run again without the stored
                        // data changing. It runs only on rows of the current SheetID.
                        dr[sc] = dr[sc];
                    }
                }
                dr.EndEdit();
            }
        }
        /// <summary>
        /// 设置XQuery.Query表达式
        /// </summary>
        /// <param name="TableName">表名</param>
        /// <param name="ColumnsName">表达式列名表</param>
        /// <param name="Expressions">表达式</param>
        private void SetTableFieldExpression(string TableName, string ColumnsName, string Expressions)
        {
            // Columns and expressions are paired by position after splitting on commas, so an
            // expression cannot itself contain a comma. For example, Amount,Tax with
            // Price*Qty,Amount*0.1 sets two expressions.
            if (ColumnsName.Trim() == "" || Expressions.Trim() == "")
            {
                return;
            }
            TableName = TableName.Trim();
            string[] strc = ColumnsName.Split(',');
            string[] stre = Expressions.Split(',');
            // A count mismatch shows an error and sets no expressions at all.
            if (strc.Length != stre.Length)
            {
                MessageBox.Show("表达式定义错误", "xml文件错误");
                return;
            }
            for (int i = 0; i < strc.Length; i++)
            {
                // The table or column must exist, since the lookup result is used directly.
                // Setting Expression makes the column computed from the others.
                DataSet.Tables[TableName].Columns[strc[i].Trim()].Expression = stre[i].Trim();
            }
        }
        


        /// <summary>
        /// 在初始化查询表和表单之间的关联
        /// </summary>
        /// <param name="bf">父表单</param>
        /// <param name="QueryTableName">父表单中与查询表对应的表</param>

        private void SetupQuery(XForm bf, string QueryTableName, bool IsMainTable)
        {
            QueryTableName = QueryTableName.Trim();
            string SheetTableName;
            string ParentSheetName = XForm.GetTableName(bf.SheetName);
            SheetTableName = bf.MainTableName;
            DataColumn[] dc = bf.DataSet.Tables[SheetTableName].PrimaryKey;
            // The ID column fields are set only when the main table has a primary key; otherwise
            // they keep their earlier values. The foreign-key column is the first child column of
            // the first child relation. When there are no relations, the key column itself is
            // used, which fits copying into the main table.
            if (dc.Length != 0)
            {
                this.SheetIDColumnName = dc[0].ColumnName;
                if (bf.DataSet.Tables[SheetTableName].ChildRelations.Count > 0)
                    this.SubFKColumnName = bf.DataSet.Tables[SheetTableName].ChildRelations[0].ChildColumns[0].ColumnName;
                else
                    this.SubFKColumnName = dc[0].ColumnName;
            }

            // For the CustomerSelectProduct and SupplierSelectProduct sheets, SheetID is not taken
            // from the parent. The inner if is the only statement governed by this one.
            if (ParentSheetName != "CustomerSelectProduct" && ParentSheetName != "SupplierSelectProduct")
                if (bf.DataSet.Tables[SheetTableName].Rows.Count != 0)
                {
                    // SheetID is the key value of the parent's current main-table row, and it is
                    // stored as text.
                    DataRowView drv = (DataRowView)bf.BindingContext[bf.DataSet, SheetTableName].Current;
                    this.SheetID = drv[this.SheetIDColumnName].ToString();
                }
                
            // Main-table mode targets the parent's main table. Otherwise the select-product sheets
            // and the ProductCom query also target the main table, the ProductModel sheet targets
            // a table of that name, and any other sheet targets the child table of its first
            // relation.
            if (IsMainTable)
            {
                this.SheetTableName = SheetTableName;
            }
            else
            {
                //如果是表身查询则获取表身名
                DataRelationCollection drc = bf.DataSet.Tables[SheetTableName].ChildRelations;
                if (ParentSheetName == "CustomerSelectProduct" || ParentSheetName == "SupplierSelectProduct")
                    this.SheetTableName = SheetTableName;
                else if (QueryTableName == "ProductCom")
                    this.SheetTableName = SheetTableName; 
                else if (ParentSheetName == "ProductModel")
                    this.SheetTableName = "ProductModel";
                else
                    this.SheetTableName = drc[0].ChildTable.TableName;
            }
            this.QueryTableName = QueryTableName;
        }

        /// <summary>
        /// 将查询结果输出到某个表行表头的主表上面去
        /// </summary>
        /// <param name="bf">档案选择窗体</param>
        /// <param name="QueryDBGrid">表格控件</param>
        /// <param name="strQueryColumns">查询的记录集的列名列表</param>
        /// <param name="strSheetColumns">档案表的列名列表</param>
        /// <param name="strRecalculateColumns">档案表重新计算的列名</param>
        public void OutSelectedRecordsToMainTable(XForm bf, C1TrueDBGrid QueryDBGrid, string strQueryColumns,
            string strSheetColumns, string strRecalculateColumns)
        {
            // Query and sheet column lists pair by position. For example, ID,Name with
            // CustomerID,CustomerName copies ID into CustomerID. A count mismatch shows the
            // definitions and copies nothing.
            string[] strc = strQueryColumns.Split(',');
            string[] strd = strSheetColumns.Split(',');
            if (strc.Length != strd.Length)
            {
                System.Windows.Forms.MessageBox.Show("xml文件定义错误\n" + strQueryColumns + "\n" + strSheetColumns + "\n参数数量不一致");
                return;
            }

            string qc;
            string sc;

            DataTable SheetTable = bf.DataSet.Tables[SheetTableName];//主表表单
            DataTable QueryTable = DataSet.Tables[QueryTableName];//查询表(ds为选择窗体自己的记录集)
            // The target is the parent's current main-table row, found through its own
            // BindingContext.
            DataRow MainRow = ((DataRowView)bf.BindingContext[bf.DataSet, bf.MainTableName].Current).Row;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // The parent's row events are removed while values are copied and are added back in
            // finally, even if a copy throws.
            bf.RemoveAllTableRowEvents();
            try
            {
                MainRow.BeginEdit();
                for (int i = 0; i < strc.Length; i++)
                {
                    sc = strd[i].Trim();
                    qc = strc[i].Trim();
                    if (SheetTable.Columns.Contains(sc) && QueryTable.Columns.Contains(qc))//如果主表中含有
                    {
                        // 含有并且值不是空赋值
                        if (QueryDBGrid.Columns[qc].CellValue(QueryDBGrid.Row) != System.DBNull.Value)
                            MainRow[sc] = QueryDBGrid.Columns[qc].CellValue(QueryDBGrid.Row);
                    }
                }
                // The OtherValue hook can adjust the row before EndEdit commits the edit.
                OtherValue(this.SheetID, MainRow);
                MainRow.EndEdit();
            }
            finally
            {
                bf.AddAllTableRowEvents();
            }
            // Recalculation runs after the parent's row events are restored, using the
            // SubFKColumnName and SheetID stored by SetupQuery.
            RecalculateSheetTable(SheetTable, strRecalculateColumns, this.SubFKColumnName, this.SheetID);
        }
        /// <summary>
        /// 将查询结果输出到某个表行表头的详细表上面去
        /// </summary>
        /// <param name="bf">档案选择窗体</param>
        /// <param name="strQueryColumns">查询的记录集的列名列表</param>
        /// <param name="strSheetColumns">档案表的列名列表</param>
        /// <param name="strQueryUniqueColumns">记录集中已在档案中插入过的物料编号</param>
        /// <param name="strSheetUniqueColumns">档案表中已插入过的物料编号</param>
        /// <param name="strRecalculateColumns">档案表重新计算的列名</param>
        private void OutSelectedRecordsToDetailTable(XForm bf, string strQueryColumns,
            string strSheetColumns, string strQueryUniqueColumns, string strSheetUniqueColumns,
            string strRecalculateColumns)
        {
            // Forwards the state stored by SetupQuery, so the shared routine works on this form's
            // query table.
            OutSelectedRecordsToSpecDetailTable(bf, this, strQueryColumns, strSheetColumns,
            strQueryUniqueColumns, strSheetUniqueColumns, strRecalculateColumns,
            this.SheetTableName, this.QueryTableName, this.SheetID, this.SheetIDColumnName, this.SubFKColumnName);
        }
        private void OutSelectedRecordsToSpecDetailTable(XForm bf, XForm Query, string strQueryColumns,
            string strSheetColumns, string strQueryUniqueColumns, string strSheetUniqueColumns,
            string strRecalculateColumns, string SheetTableName, string QueryTableName, string SheetID,
            string SheetIDColumnName, string SubFKColumnName)
        {
            string[] strc = strQueryColumns.Split(',');
            string[] strd = strSheetColumns.Split(',');
            if (strc.Length != strd.Length)
            {
                System.Windows.Forms.MessageBox.Show("xml文件定义错误\n" + strQueryColumns + "\n" + strSheetColumns + "\n参数数量不一致");
                return;
            }

            string qc;
            string sc;
            // All names and the SheetID are trimmed before lookup, so values padded with spaces
            // still match.
            SheetTableName = SheetTableName.Trim();
            QueryTableName = QueryTableName.Trim();
            SheetIDColumnName = SheetIDColumnName.Trim();
            SheetID = SheetID.Trim();
            SubFKColumnName = SubFKColumnName.Trim();

            DataTable SheetTable = bf.DataSet.Tables[SheetTableName];//详细表表单
            DataTable QueryTable = Query.DataSet.Tables[QueryTableName];//查询表(ds为选择窗体自己的记录集)

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            //解除表单中所有表的约束
            bf.RemoveAllTableRowEvents();
            try
            {
                //只循环选中的行
                DataRow[] drs = QueryTable.Select("IsSelected=true");
                foreach (DataRow SelectedRow in drs)
                {
                    // Duplicates are skipped through the virtual check. Each accepted row is added
                    // to SheetTable before the next check, so of two selected rows with the same
                    // unique values only the first is inserted.
                    if (!IsSelectedRowValid(SheetTable, SelectedRow, strQueryUniqueColumns, strSheetUniqueColumns, SubFKColumnName, SheetID))
                    {
                        continue;
                    }
                    DataRow NewRow = SheetTable.NewRow();//插入新行
                    NewRow.BeginEdit();
                    for (int i = 0; i < strc.Length; i++)
                    {
                        sc = strd[i].Trim();
                        qc = strc[i].Trim();
                        // A mapped column is copied only when both tables have it and the source
                        // value is not null. Other columns keep the new row's defaults.
                        if (SheetTable.Columns.Contains(sc) && QueryTable.Columns.Contains(qc) && SelectedRow[qc] != System.DBNull.Value)//如果详细表和查询表中的列名与用户定义一致则赋值
                            NewRow[sc] = SelectedRow[qc];
                    }

                    //给主表行头ID属性赋值
                    if (SheetTableName != bf.MainTableName && SheetTable.Columns.Contains(SubFKColumnName)
                        && bf.DataSet.Tables[bf.MainTableName].Columns.Contains(SheetIDColumnName) && SheetID != null)
                        NewRow[SubFKColumnName] = SheetID;

                    OtherValue(SheetID, NewRow);
                    NewRow.EndEdit();
                    // The row is added only after OtherValue and EndEdit, so the table receives it
                    // complete.
                    SheetTable.Rows.Add(NewRow);
                }
            }
            finally
            {
                bf.AddAllTableRowEvents();
            }
            RecalculateSheetTable(SheetTable, strRecalculateColumns, SubFKColumnName, SheetID);
        }

        
        /// <summary>
        /// 主要用于查找QueryTableName表中与当前程序集中bf的关系
        /// 需要传入的参数为表格控件对象的名称，可理解为表格控件的标识
        /// 值得注意的是，如果查找的表格控件为主表的表格控件，则如果表格控件的控件不存在，则用old代替返回。
        /// 如果方法只是用来查找详细表（主表的子控件集）、则如果控件不存在，则返回值控件的值将为空。
        /// </summary>
        /// <param name="tdbname">目标控件的ID</param>
        /// <param name="bf">控件对象</param>
        /// <param name="tdbold">old对象如果指定tdbname为主表的表格控件的标识，在控件对象bf中没有对应控件，则用old控件代替</param>
        /// <returns>找到的表格控件</returns>
        public C1TrueDBGrid GetTDBGrid(string tdbname, Control bf, C1TrueDBGrid tdbold)
        {
            // tdbold doubles as the not-found result, which is why a null tdbold returns null and
            // the search compares results against it.
            if (tdbold == null) return null;////如果旧控件为空，返回空
            if (tdbname == null || bf == null)//当控件对象为空说明，或者 给出的目标控件id为空说明。。。
                return tdbold;//返回old对象
            //如果控件集不为空（控件对象可当作容器来处理时）
            if (bf.HasChildren)
            {
                foreach (Control c in bf.Controls)//遍历容器中所有控件
                {
                    //如果此容器类型为控件或者更派生类型
                    if (c.GetType() == typeof(C1TrueDBGrid) || c.GetType().IsSubclassOf(typeof(C1TrueDBGrid)))
                    {
                        C1TrueDBGrid tdb = (C1TrueDBGrid)c;
                        if (tdb.DataMember == tdbname)
                            //如果此控件的类型就是我们需要获取的控件，返回此控件对象。
                            return tdb;
                    }
                    // The search is depth first, including inside grids, and returns the first
                    // grid whose DataMember equals tdbname. A result different from tdbold means a
                    // nested call found it.
                    C1TrueDBGrid found = GetTDBGrid(tdbname, c, tdbold);//递归子容器，寻找符合条件的表格控件。
                    if (found != tdbold)
                        return found;
                }
            }
            return tdbold;//在bf中没找到控件
        }

        /// <summary>
        /// 把一系列值按顺序送给侯选文本框
        /// </summary>
        /// <param name="objPara">顺序对应键值对</param>
        private void OutSelectedRecordsToControls(params object[] objPara)
        {
            try
            {
                // Arguments come in pairs of control and value. For example, (txtName, Bolt,
                // txtQty, 5) sets the texts to Bolt and 5. A pair with a null member is skipped,
                // and a trailing unpaired control or a non-Control entry is swallowed by the inner
                // catch.
                for (int i = 0; i < objPara.Length; i += 2)
                {
                    try
                    {
                        if (objPara[i] == null || objPara[i + 1] == null)
                        {
                            continue;
                        }
                        ((Control)objPara[i]).Text = objPara[i + 1].ToString();
                    }
                    catch
                    {
                    }
                }
            }
            catch (System.Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// 选择物料窗体选择记录函数
        /// </summary>
        /// <param name="QueryDBGrid">表格控件</param>
        private void SelectRecord(C1TrueDBGrid QueryDBGrid)
        {
            if (QueryDBGrid == null)
            {
                return;
            }

            if (QueryDBGrid.Splits[0].Rows.Count == 0)
            {
                return;
            }

            int RowNumber = QueryDBGrid.Row;
            int SelectedState;
            // A null IsSelected counts as 0. Any value other than 0 becomes 0 and 0 becomes 1, so
            // 2 toggles to 0.
            if (QueryDBGrid.Columns["IsSelected"].Value == System.DBNull.Value)
                SelectedState = 0;
            else
                SelectedState = Convert.ToInt32(QueryDBGrid.Columns["IsSelected"].Value);
            QueryDBGrid.Columns["IsSelected"].Value = (SelectedState == 0) ? 1 : 0;
            // RefetchRow repaints the row, so the FetchRowStyle handlers apply the new selection
            // colors at once.
            QueryDBGrid.RefetchRow(RowNumber);

            // A Label stored in the grid's Tag shows the number of selected rows in
            // this.QueryTableName.
            object m = QueryDBGrid.Tag;
            if (m != null && m.GetType() == typeof(Label))
            {
                Label l = (Label)m;
                l.Text = GetSelectedRecordsCount(this.QueryTableName).ToString();
            }
        }
        /// <summary>
        /// 选择物料窗体中按下空格键的事件函数
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">按下的键</param>
        private void SelectRecord_KeyDown(object sender, KeyEventArgs e)
        {
            //如果是空格键或回车键
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
            {
                // Space or Enter toggles the current row. The sender is assumed to be the grid.
                SelectRecord((C1TrueDBGrid)sender);
            }
        }

        /// <summary>
        /// 获得某个表被选中的记录数
        /// </summary>
        /// <param name="TableName">表名称</param>
        public int GetSelectedRecordsCount(string TableName)
        {
            // Counts rows whose IsSelected equals 1. A missing table makes the lookup fail.
            return DataSet.Tables[TableName.Trim()].Select("IsSelected=1").Length;
        }
        /// <summary>
        /// 选中某个表的全部记录
        /// </summary>
        /// <param name="QueryDBGrid">表格控件</param>
        /// <param name="IsOn">是否选定</param>
        private void SelectAllTableRecords(C1TrueDBGrid QueryDBGrid, bool IsOn, string QueryTableName, XForm bf)
        {
            if (QueryDBGrid == null)
            {
                return;
            }
            // Every row is cleared first, including rows hidden by the view's filter, so a later
            // select-all never keeps an old hidden selection.
            foreach (DataRow dr in DataSet.Tables[QueryTableName].Rows)
            {
                dr["IsSelected"] = 0;
            }
            if (IsOn)
            {
                // Select-all flags only the rows matching the default view's RowFilter. An empty
                // filter selects every row, and a filter such as Name like 'A%' selects only those
                // rows.
                DataRow[] drs = DataSet.Tables[QueryTableName].Select(DataSet.Tables[QueryTableName].DefaultView.RowFilter);
                foreach (DataRow dr in drs)
                {
                    dr["IsSelected"] = 1;
                }
            }
            QueryDBGrid.Refresh();
            object m = QueryDBGrid.Tag;
            if (m != null && m.GetType() == typeof(Label))
            {
                Label l = (Label)m;
                l.Text = GetSelectedRecordsCount(this.QueryTableName).ToString();
            }
        }
        /// <summary>
        /// 选择物料窗体选记录函数
        /// </summary>
        /// <param name="QueryDBGrid">表格控件对象</param>
        /// <param name="IsOn">是否选定</param>
        private void SelectAllRecords(C1TrueDBGrid QueryDBGrid, bool IsOn)
        {
            // Uses the query table name stored by SetupQuery and this form as the parent.
            SelectAllTableRecords(QueryDBGrid, IsOn, this.QueryTableName, this);
        }
        #endregion
        #endregion
    }
}
