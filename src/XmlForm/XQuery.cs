using System;
using System.Data;

namespace XmlForm.XQuery
{
	/// <summary>
	/// 查询窗体,各构造函数都交给XForm
	/// </summary>
	public class XQuery : XmlForm.XForm.XForm
	{
		public XQuery()
		{
		}
		public XQuery(XmlForm.XForm.XForm ParentSheet, string XmlName)
			: base(ParentSheet, null, null, null, null, XmlName, null)
		{
		}
		public XQuery(XmlForm.XForm.XForm ParentSheet, string SheetName, string DatabaseName, string XmlName)
			: base(ParentSheet, SheetName, DatabaseName, null, null, XmlName, null)
		{
		}
		public XQuery(XmlForm.XForm.XForm ParentSheet, string SheetName, string DatabaseName, string XsdName, string XmlName)
			: base(ParentSheet, SheetName, DatabaseName, XsdName, null, XmlName, null)
		{
		}
		public XQuery(string XsdName, XmlForm.XForm.XForm ParentSheet, string SheetName, string DatabaseName, string XmlName)
			: base(ParentSheet, SheetName, DatabaseName, XsdName, null, XmlName, null)
		{
		}
		public XQuery(XmlForm.XForm.XForm ParentSheet, string SheetName, string DatabaseName, string XsdName, string XmlName, string RptName)
			: base(ParentSheet, SheetName, DatabaseName, XsdName, null, XmlName, RptName)
		{
		}
		public XQuery(XmlForm.XForm.XForm ParentSheet, string SheetName, string DatabaseName, DataSet ds, string XmlName, string RptName)
			: base(ParentSheet, SheetName, DatabaseName, null, ds, XmlName, RptName)
		{
		}
	}
}
