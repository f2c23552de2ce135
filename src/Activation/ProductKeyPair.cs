/*
 * Holds a product key together with the storage source it was read from. Both values are fixed at
 * construction and exposed read-only.
 */
namespace Lornetec.CompareTool.Activation
{

    public class ProductKeyPair
    {
        private readonly string productKey;
        private readonly PolicyType policyType;

        public ProductKeyPair(string productKey, PolicyType policyType)
        {
            this.productKey = productKey;
            this.policyType = policyType;
        }

        public string ProductKey => productKey;

        public PolicyType PolicyType => policyType;
    }
}
