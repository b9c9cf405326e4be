using System;

using Newtonsoft.Json;
using UnityEngine;

using ObvoVan;

public class StoreProduct : CEntity, IComparable
{
    public string ProductID;
    public string ImageURL;
    public int Type;            /** StoreProductType */
    [JsonIgnore]
    public string Price;        /** Set by the app store after our init request */
    [JsonIgnore]
    public string CurrencyCode; /** Set by the app store after our init request */
    public int OfferType;       /** None, Best value, etc - StoreProductOfferType */
    public int Amount;
    public int BonusAmount;

    /** Constructor */
    public StoreProduct()
    {
        ServerClassName = "com.obvovan.microgolfmulti.server.model.purchase.StoreProduct";
    }

    /** Compares this object with another object */
    public int CompareTo(object obj)
    {
        // Make sure we're the same type (can't compare with this object otherwise)
        StoreProduct other = obj as StoreProduct;
        // Anything that isn't a StoreProduct sorts after this one.
        if (other == null)
            return -1;

        // Check the price, if we have them
        if (Price != null && other.Price != null)
        {
            // Get a float version
            float thisPrice = float.Parse(Price);
            float otherPrice = float.Parse(other.Price);

            // Compare them
            if (thisPrice < otherPrice)
                return -1;
            else if (thisPrice > otherPrice)
                return 1;
        }

        // Sort by their amount of money
        return (Amount < other.Amount) ? -1 : ((Amount > other.Amount) ? 1 : 0);
    }

    /** Converts this object to a string */
    public override string ToString()
    {
        return String.Format("[StoreProduct key: {0}, productID: {1}, type: {2}, offer type: {3}, amount: {4} (of which bonus: {5})]", Key, ProductID, (StoreProductType)Type, (StoreProductOfferType)OfferType, Amount, BonusAmount);
    }
}
