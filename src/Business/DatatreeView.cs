using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace Business.Controls
{
	/// <summary>
	/// 由数据表生成节点的树型菜单控件
	/// </summary>
	public class DatatreeView : TreeView
	{
		private object dataSource;
		private string dataMember;
		private string keyColumn;
		private string parentColumn;
		private string textColumn;

		/// <summary>
		/// 数据源(DataSet)
		/// </summary>
		public object DataSource { get { return dataSource; } set { dataSource = value; } }
		/// <summary>
		/// 数据源中的表名称
		/// </summary>
		public string DataMember { get { return dataMember; } set { dataMember = value; } }
		/// <summary>
		/// 节点编号列
		/// </summary>
		public string KeyColumn { get { return keyColumn; } set { keyColumn = value; } }
		/// <summary>
		/// 上级节点编号列
		/// </summary>
		public string ParentColumn { get { return parentColumn; } set { parentColumn = value; } }
		/// <summary>
		/// 节点文字列
		/// </summary>
		public string TextColumn { get { return textColumn; } set { textColumn = value; } }

		/// <summary>
		/// 初始化树型菜单控件: 清空后按表中的行重建节点,上级为空或不存在的行是根节点
		/// </summary>
		public void DatatreeViewPaint()
		{
			Nodes.Clear();
			DataTable t = ((DataSet)DataSource).Tables[DataMember];
			Hashtable nodes = new Hashtable();
			foreach (DataRow dr in t.Rows)
			{
				TreeNode n = new TreeNode(dr[TextColumn].ToString());
				n.Tag = dr;
				nodes[dr[KeyColumn].ToString()] = n;
			}
			foreach (DataRow dr in t.Rows)
			{
				TreeNode p = (TreeNode)nodes[dr[ParentColumn].ToString()];
				TreeNode n = (TreeNode)nodes[dr[KeyColumn].ToString()];
				if (p == null)
				{
					Nodes.Add(n);
				}
				else
				{
					p.Nodes.Add(n);
				}
			}
			ExpandAll();
		}
	}
}
