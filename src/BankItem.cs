/*
 * Shows one in-app purchase product and starts its purchase on click. On a successful purchase it
 * credits the Real currency, hands the Google SKU and token to CmdPayChecker, and reports the
 * transaction to Google Analytics.
 */
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
internal class BankItem : MonoBehaviour
{
    private Text _name;
    private Text _price;
    private Text _count;
    private string _id;

    private void Awake()
    {
        if (_name != null)
            return;

        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _price = Helper.GetChild<Text>(gameObject, "txt_buy");
        _count = Helper.GetChild<Text>(gameObject, "txt_val");
    }

    public void Setup(UM_InAppProduct product)
    {
        // ReSharper disable once PossibleNullReferenceException

        var pos = product.Title.IndexOf('(') - 1;
        if (pos < 0) pos = product.Title.Length;
        _name.text = product.Title.Substring(0, pos);
        _price.text = product.LocalizedPrice;

        // The amount is the description's first word, so a description starting "500 " shows
        // "500"; with no space the whole description is used.
        pos = product.Description.IndexOf(' ');
        if (pos < 0) pos = product.Description.Length;
        _count.text =  product.Description.Substring(0, pos);

        _id = product.id;
    }

    public void OnBuyClick()
    {
        SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase(_id);
    }

    /// <summary>
    /// Does nothing unless the purchase succeeded. The count parsed from the description's first
    /// word is added to Real before CmdPayChecker runs, and the analytics hit sends the product's
    /// currency code and actual price with the last two values as 0.
    /// </summary>
    public static void OnPurchaseComplete(UM_PurchaseResult result)
    {
        if (result.isSuccess)
        {
            var prod = result.product;
            var pos = prod.Description.IndexOf(' ');
            if (pos < 0) pos = prod.Description.Length;
            int count = Helper.Parse(prod.Description.Substring(0, pos));
            DataStorage.UserRes.Real += count;

            GooglePurchaseTemplate google = result.Google_PurchaseInfo;
            CmdPayChecker not = new CmdPayChecker(google.SKU,google.token);
            not.DoIt();

            GoogleAnalytics.Client.SendTransactionHit(google.SKU, string.Empty, prod.CurrencyCode, prod.ActualPriceValue, 0.0f,0.0f);
        }
    }
}
