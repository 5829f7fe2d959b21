using System;
using System.Configuration;

namespace Business.Sys
{
	/// <summary>
	/// 系统选项,取自App.config的appSettings
	/// </summary>
	public class SysOption
	{
		/// <summary>
		/// 取布尔选项,没有设置时为false
		/// </summary>
		/// <param name="OptionName">选项名称</param>
		public static bool GetBoolOption(string OptionName)
		{
			string v = ConfigurationManager.AppSettings[OptionName];
			return v != null && Convert.ToBoolean(v.Trim());
		}
	}
	/// <summary>
	/// 版本信息
	/// </summary>
	public class Version
	{
		/// <summary>
		/// 是否远程模式(设置IsRemoting),默认为false
		/// </summary>
		public static bool IsRemoting
		{
			get { return SysOption.GetBoolOption("IsRemoting"); }
		}
	}
	/// <summary>
	/// 当前用户
	/// </summary>
	public class User
	{
		/// <summary>
		/// 数据库服务器(设置HostName)
		/// </summary>
		public static string HostName
		{
			get { return ConfigurationManager.AppSettings["HostName"]; }
		}
	}
	/// <summary>
	/// 表单共用状态
	/// </summary>
	public class Sheet
	{
		/// <summary>
		/// 选择物料时的价格方式,0为最近价格,1到4为Price1到Price4
		/// </summary>
		public static int LastSalePrice = 0;
	}
}
