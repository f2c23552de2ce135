/*
 * Supplies the fixed product name to the licensing library.
 */
using Lornetec.Licensing;

namespace Lornetec.CompareTool
{
	public class ProductNameProvider : IProductNameProvider
	{
		public string ProductName => "CompareTool";
	}
}
