using System.Configuration;
using Xunit;
public class Probe
{
	[Fact]
	public void Config()
	{
		Assert.Equal("erp", ConfigurationManager.AppSettings["Database"]);
		var s = new Example.SaleOrderSheet();
		s.Show();
		Assert.Equal(1, s.DataSet.Tables["SaleOrder"].Rows.Count);
	}
}
