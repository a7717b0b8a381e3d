using System.Collections.Generic;
using Xunit;

public class DataTests
{
	[Fact]
	public void DeserializeReadsVersionTwoNestedList()
	{
		// LIST of [INT 5, STRING "a:b", LIST [FLOAT 1.5]] in version 2 text, written by hand.
		string inner = "2:1.5";
		string innerList = "4:" + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(inner));
		string payload = "1:5," + "3:" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("a:b")) + "," + innerList;
		CrplCore.Data d = new CrplCore.Data();
		d.Deserialize("4:" + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(payload)), 2);
		Assert.Equal(CrplCore.Data.TYPE.LIST, d.GetType());
		Assert.Equal(5, d.GetList()[0].GetInt());
		Assert.Equal("a:b", d.GetList()[1].GetString());
		Assert.Equal(1.5f, d.GetList()[2].GetList()[0].GetFloat());
	}
}
