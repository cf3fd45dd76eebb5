// Stand-in for the engine's purchasing module (UnityEngine.Purchasing): the Product data only; nothing here buys anything.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string storeSpecificId { get; set; }
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode { get; set; }
        public decimal localizedPrice { get; set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; set; }
        public ProductMetadata metadata { get; set; }
    }
}
