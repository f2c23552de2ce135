/*
 * ProductInfoProvider holds a factory, set by Setup, and calls it on each read of ProductInfo.
 */
using System;

namespace Lornetec.ExceptionHandling
{
    /// <summary>
    /// Fixed facts about the product, set up once at start.
    /// </summary>
    public class ProductInfo
    {
        public string EuaUrl { get; set; }

        public string ObtainUrl { get; set; }

        public string ProductId { get; set; }

        public int TrialLengthDays { get; set; }
    }

    public static class ProductInfoProvider
    {
        private static Func<ProductInfo> _productInfoFactory;

        /// <summary>
        /// A new factory call runs on every read. The result is null until Setup has been called.
        /// </summary>
        public static ProductInfo ProductInfo => _productInfoFactory?.Invoke();

        public static void Setup(Func<ProductInfo> productInfoFactory)
        {
            _productInfoFactory = productInfoFactory;
        }
    }
}
