using solnerex.core.data.providers;

namespace solnerex.iap.store
{
    public class IAPProductDataComponent : DataProvider
    {
        public IAPProduct product;

        public string Id => product.ProductID;

        public string Label => product.Label;

        public string Description => product.Description;

        public string Price => product.PriceString;
    }
}
