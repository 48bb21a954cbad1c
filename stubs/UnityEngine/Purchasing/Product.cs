// Stand-in for Unity IAP's Product: the product a purchase was for.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public ProductDefinition definition { get; private set; }

        internal Product(string id)
        {
            definition = new ProductDefinition(id);
        }
    }
}
