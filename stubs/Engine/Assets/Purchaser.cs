// Stand-in for the billing service (the game's Purchaser over Unity IAP): nothing is ever paid.
using UnityEngine;

namespace MyCode
{
    public class Purchaser
    {
        public static readonly Purchaser only = new Purchaser();
        public void BuyProductID(string productId) => Debug.Log("Purchase " + productId + ": unpaid (no billing service)");
    }
}
