/*
 * Checks the purchase flow through the buy buttons and the Purchaser component by comparing what
 * they log. Each button runs once with payment declined and once with UnityPurchasing.testPays
 * set, and a purchaser created outside the scene must refuse to buy.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : OnScene
{
    // What Debug.Log printed while the action ran.
    static string Logged(Action action)
    {
        var log = new StringWriter();
        var stdout = Console.Out;
        // Output is redirected only for the action and then restored, so the returned text holds
        // just the action's lines.
        Console.SetOut(log);
        action();
        Console.SetOut(stdout);
        return log.ToString().Trim();
    }

    [Theory]
    [InlineData("OnPauseBuy", "coin100")]
    [InlineData("OnMagBuy", "coin200")]
    [InlineData("OnBombBuy", "coin300")]
    [InlineData("OnBackBuy", "coin500")]
    [InlineData("NoAddClick", "noadd")]
    public void EachBuyButtonBuysItsOwnProductAndIsDeclinedUnpaid(string button, string product)
    {
        Assert.Equal($"Purchase of {product} failed: PaymentDeclined", Logged(() => Host.Run("buy " + button)));
        // testPays is static, so it is set back to false before the assertion and the next test.
        UnityPurchasing.testPays = true;
        string paid = Logged(() => Host.Run("buy " + button));
        UnityPurchasing.testPays = false;
        Assert.Equal("Purchased " + product, paid);
    }

    [Fact]
    public void APurchaseBeforeTheStoreIsInitializedIsRefused()
    {
        // A new Purchaser on a new object is used right away, and it must refuse because its store
        // is not yet initialized.
        var early = new GameObject("early").AddComponent<Purchaser>();
        Assert.Equal("Store not initialized yet, cannot buy coin100", Logged(() => early.BuyConsumable("coin100")));
    }
}
