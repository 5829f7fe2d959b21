// 替身(stand-in): ComponentOne True DBGrid 的替代品。没有包注册中心提供该控件,
// 这里只写出 Business.Query.Query 调用的成员,在一个普通的 Control 上完成它们的实际工作:
// 通过 BindingContext 绑定、按行取值、当前行、FetchRowStyle 着色、列标题、表尾和绘制。
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1TrueDBGrid
{
	public delegate void FetchRowStyleEventHandler(object sender, FetchRowStyleEventArgs e);

	/// <summary>
	/// 替身: 行的显示风格
	/// </summary>
	public class Style
	{
		private Color foreColor = Color.Black;
		private Color backColor = Color.White;
		public Color ForeColor { get { return foreColor; } set { foreColor = value; } }
		public Color BackColor { get { return backColor; } set { backColor = value; } }
	}

	/// <summary>
	/// 替身: FetchRowStyle 事件参数
	/// </summary>
	public class FetchRowStyleEventArgs : EventArgs
	{
		private int row;
		private Style cellStyle = new Style();
		public FetchRowStyleEventArgs(int Row)
		{
			row = Row;
		}
		public int Row { get { return row; } }
		public Style CellStyle { get { return cellStyle; } }
	}

	/// <summary>
	/// 替身: 数据列,绑定到列表项的一个属性
	/// </summary>
	public class C1DataColumn
	{
		private C1TrueDBGrid grid;
		private PropertyDescriptor property;
		private string caption;
		private string numberFormat = "";
		private string footerText = "";

		internal C1DataColumn(C1TrueDBGrid Grid, PropertyDescriptor Property)
		{
			grid = Grid;
			property = Property;
			caption = Property.Name;
		}
		public string DataField { get { return property.Name; } }
		public string Caption { get { return caption; } set { caption = value; grid.Invalidate(); } }
		public string NumberFormat { get { return numberFormat; } set { numberFormat = value; } }
		public string FooterText { get { return footerText; } set { footerText = value; grid.Invalidate(); } }
		/// <summary>
		/// 某行此列的值
		/// </summary>
		public object CellValue(int Row)
		{
			return property.GetValue(grid.Manager.List[Row]);
		}
		/// <summary>
		/// 当前行此列的值,写入后立即提交到行中
		/// </summary>
		public object Value
		{
			get { return CellValue(grid.Row); }
			set
			{
				property.SetValue(grid.Manager.Current, value);
				grid.Manager.EndCurrentEdit();
			}
		}
	}

	/// <summary>
	/// 替身: 按 DataField 取列的列集合
	/// </summary>
	public class C1DataColumnCollection : List<C1DataColumn>
	{
		public C1DataColumn this[string Name]
		{
			get { return Find(delegate(C1DataColumn c) { return c.DataField == Name; }); }
		}
	}

	/// <summary>
	/// 替身: 列在拆分区中的显示属性
	/// </summary>
	public class C1DisplayColumn
	{
		private Control grid;
		private bool visible = true;
		private bool allowSizing = true;
		internal C1DisplayColumn(Control Grid)
		{
			grid = Grid;
		}
		public bool Visible { get { return visible; } set { visible = value; grid.Invalidate(); } }
		public bool AllowSizing { get { return allowSizing; } set { allowSizing = value; } }
	}

	/// <summary>
	/// 替身: 拆分区,只有行集合和显示列
	/// </summary>
	public class Split
	{
		private C1TrueDBGrid grid;
		internal Dictionary<string, C1DisplayColumn> displayColumns = new Dictionary<string, C1DisplayColumn>();
		internal Split(C1TrueDBGrid Grid)
		{
			grid = Grid;
		}
		public IList Rows { get { return grid.Manager == null ? new object[0] : grid.Manager.List; } }
		public Dictionary<string, C1DisplayColumn> DisplayColumns { get { return displayColumns; } }
	}

	/// <summary>
	/// 替身: 数据表格控件
	/// </summary>
	public class C1TrueDBGrid : Control
	{
		private object dataSource;
		private string dataMember = "";
		private C1DataColumnCollection columns = new C1DataColumnCollection();
		private Split[] splits;
		private CurrencyManager manager;
		private int topRow;
		public event FetchRowStyleEventHandler FetchRowStyle;

		public C1TrueDBGrid()
		{
			splits = new Split[] { new Split(this) };
			SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
				| ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			BackColor = Color.White;
		}
		public C1DataColumnCollection Columns { get { return columns; } }
		public Split[] Splits { get { return splits; } }
		internal CurrencyManager Manager { get { return manager; } }
		/// <summary>
		/// 当前行,即绑定的位置
		/// </summary>
		public int Row
		{
			get { return manager == null ? 0 : manager.Position; }
			set { if (manager != null) manager.Position = value; }
		}
		/// <summary>
		/// 重新取某行的风格并重画
		/// </summary>
		public void RefetchRow(int Row)
		{
			Invalidate();
		}
		public object DataSource
		{
			get { return dataSource; }
			set { dataSource = value; Bind(); }
		}
		public string DataMember
		{
			get { return dataMember; }
			set { dataMember = value; Bind(); }
		}
		protected override void OnBindingContextChanged(EventArgs e)
		{
			base.OnBindingContextChanged(e);
			Bind();
		}
		/// <summary>
		/// 数据源、数据成员或BindingContext改变后重新绑定
		/// </summary>
		private void Bind()
		{
			if (DataSource == null || BindingContext == null) return;
			CurrencyManager cm = (CurrencyManager)BindingContext[DataSource, DataMember];
			if (cm == manager) return;
			if (manager != null)
			{
				manager.ListChanged -= new ListChangedEventHandler(ListChanged);
				manager.PositionChanged -= new EventHandler(PositionChanged);
			}
			manager = cm;
			manager.ListChanged += new ListChangedEventHandler(ListChanged);
			manager.PositionChanged += new EventHandler(PositionChanged);
			columns.Clear();
			splits[0].displayColumns.Clear();
			foreach (PropertyDescriptor p in manager.GetItemProperties())
			{
				if (typeof(IList).IsAssignableFrom(p.PropertyType)) continue;
				columns.Add(new C1DataColumn(this, p));
				splits[0].displayColumns[p.Name] = new C1DisplayColumn(this);
			}
			Invalidate();
		}
		private void ListChanged(object sender, ListChangedEventArgs e)
		{
			Invalidate();
		}
		private void PositionChanged(object sender, EventArgs e)
		{
			Invalidate();
		}
		private int RowHeight { get { return Font.Height + 4; } }
		private int VisibleRows { get { return Math.Max(1, Height / RowHeight - 2); } }
		protected override bool IsInputKey(Keys keyData)
		{
			return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Enter || base.IsInputKey(keyData);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Up && Row > 0) Row = Row - 1;
			if (e.KeyCode == Keys.Down && manager != null && Row < manager.Count - 1) Row = Row + 1;
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			int r = topRow + e.Y / RowHeight - 1;
			if (manager != null && e.Y >= RowHeight && r < manager.Count) Row = r;
			base.OnMouseDown(e);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			int h = RowHeight;
			g.Clear(BackColor);
			int count = splits[0].Rows.Count;
			if (Row < topRow) topRow = Row;
			if (Row >= topRow + VisibleRows) topRow = Row - VisibleRows + 1;
			if (topRow > Math.Max(0, count - VisibleRows)) topRow = Math.Max(0, count - VisibleRows);
			int x = 0;
			foreach (C1DataColumn c in columns)
			{
				if (!splits[0].displayColumns[c.DataField].Visible) continue;
				int w = Math.Max(60, TextRenderer.MeasureText(c.Caption, Font).Width + 8);
				DrawCell(g, c.Caption, x, 0, w, SystemColors.ControlText, SystemColors.Control);
				for (int i = topRow; i < count && i < topRow + VisibleRows; i++)
				{
					FetchRowStyleEventArgs a = new FetchRowStyleEventArgs(i);
					if (FetchRowStyle != null) FetchRowStyle(this, a);
					DrawCell(g, Convert.ToString(c.CellValue(i)), x, (i - topRow + 1) * h, w, a.CellStyle.ForeColor, a.CellStyle.BackColor);
				}
				DrawCell(g, c.FooterText, x, Height - h, w, SystemColors.ControlText, SystemColors.Control);
				x += w;
			}
			if (count > 0 && Focused) ControlPaint.DrawFocusRectangle(g, new Rectangle(0, (Row - topRow + 1) * h, x, h));
		}
		private void DrawCell(Graphics g, string Text, int X, int Y, int W, Color Fore, Color Back)
		{
			Rectangle r = new Rectangle(X, Y, W, RowHeight);
			using (Brush b = new SolidBrush(Back)) g.FillRectangle(b, r);
			g.DrawRectangle(SystemPens.ControlDark, r);
			TextRenderer.DrawText(g, Text, Font, r, Fore, TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
		}
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}
	}
}
