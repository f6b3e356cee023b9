/*
 * Checks start-up loading and the purchase flow against the data that TestGame writes.
 * IAP.paymentsOn is reset to false by each start and decides whether a purchase gets paid.
 * TestGame.Log captures console output so tests can match its messages. BuyWhileServerIsDown
 * leaves a paid but unvalidated purchase both in IAP.androidPurchasedItems and in the PlayerPrefs
 * retry queue, for the restart tests to use.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Prime31;
using UnityEngine;
using Xunit;

public class StartAndPurchaseTests
{
	[Fact]
	public void StartLoadsTheStateAndTheStorePrices()
	{
		// Dropping the first store sku leaves pack_gold_small with an empty price, while the other
		// packs keep their store prices.
		TestGame.Start(data => ((JsonArray)data["store"]["skus"]).RemoveAt(0));
		Assert.Equal("Aldric", Game.Instance.User.Name);
		Assert.Equal(4, Game.Instance.InAppPurchaseStoreItems.Count);
		Assert.Equal("", TestGame.Pack("pack_gold_small").Price);
		Assert.Equal("$19.99", TestGame.Pack("pack_bonus_150").Price);
		Assert.Equal("$49.99", TestGame.Pack("promopack5000").Price);
		Assert.Equal("USD", IAPStoreManager.Instance.currencyCode);
		Assert.True(IAPStoreManager.Instance.ProductsLoadedFromStore);
	}

	[Fact]
	public void RightToLeftLanguagePutsTheSignBeforeTheDigits()
	{
		I2.Loc.LocalizationManager.CurrentLanguage = "Arabic";
		try
		{
			TestGame.Start();
			Assert.Equal("$ 4.99", TestGame.Pack("pack_gold_small").Price);
		}
		finally
		{
			// The language is global, so resetting it in finally keeps it out of later tests,
			// which run one at a time.
			I2.Loc.LocalizationManager.CurrentLanguage = null;
		}
	}

	[Fact]
	public void UnpaidPurchaseFailsAtTheStoreAndQueuesNothing()
	{
		TestGame.Start();
		string log = TestGame.Log(() => { GameManager.Instance.BuyPackage(TestGame.Pack("subscription_30")); TestGame.Frames(5); });
		Assert.Contains("Purchase of subscription_30 failed", log);
		// Without paymentsOn the store fails the purchase, so nothing goes into the retry queue
		// and the pack stays available.
		Assert.False(PlayerPrefs.HasKey("nNumberOfUnvalidatedTransactions"));
		Assert.True(TestGame.Pack("subscription_30").IsAvailable);
		Assert.False(IAPStoreManager.Instance.IsTransactionInProgress);
	}

	[Fact]
	public void PaidPurchaseIsValidatedConsumedAndEndsAUniqueOffer()
	{
		TestGame.Start();
		IAP.paymentsOn = true;
		string log = TestGame.Log(() => { GameManager.Instance.BuyPackage(TestGame.Pack("subscription_30")); TestGame.Frames(5); });
		Assert.Contains("Purchase validated", log);
		Assert.Contains("Purchase of subscription_30 completed", log);
		// An empty owned list means the purchase was consumed after validation.
		Assert.Empty(IAP.androidPurchasedItems);
		Assert.False(TestGame.Pack("subscription_30").IsAvailable);
	}

	[Fact]
	public void SecondPurchaseWhileOneIsInProgressIsRefused()
	{
		TestGame.Start();
		IAP.paymentsOn = true;
		string log = TestGame.Log(() =>
		{
			GameManager.Instance.BuyPackage(TestGame.Pack("pack_gold_small"));
			GameManager.Instance.BuyPackage(TestGame.Pack("pack_bonus_150"));
			TestGame.Frames(5);
		});
		Assert.Contains("Purchase already in progress", log);
		// There must be exactly one purchase result line, because the second BuyPackage is refused
		// rather than queued.
		Assert.Single(log.Split('\n'), l => l.StartsWith("Purchase of"));
	}

	/// <summary>
	/// Pays for a pack while the server is down, so the purchase stays owned and is queued.
	/// </summary>
	static void BuyWhileServerIsDown()
	{
		TestGame.Start();
		IAP.paymentsOn = true;
		TestGame.SetReachable(false);
		GameManager.Instance.BuyPackage(TestGame.Pack("pack_gold_small"));
		TestGame.Frames(5);
		Assert.Single(IAP.androidPurchasedItems);
		Assert.Equal("1", PlayerPrefs.GetString("ProductBackendId_UnvalidatedTransaction1"));
		TestGame.SetReachable(true);
	}

	[Fact]
	public void QueuedPurchaseIsValidatedAndConsumedAtTheNextStart()
	{
		BuyWhileServerIsDown();
		TestGame.Restart();
		Assert.Equal("", PlayerPrefs.GetString("ProductBackendId_UnvalidatedTransaction1"));
		Assert.Empty(IAP.androidPurchasedItems);
	}

	[Fact]
	public void PurchaseTheStoreStillListsAsOwnedIsValidatedAtStart()
	{
		BuyWhileServerIsDown();
		// Restart keeps IAP.androidPurchasedItems, so once the queue is wiped, the store's owned
		// list alone has to lead to the validation.
		PlayerPrefs.DeleteAll();
		string log = TestGame.Log(() => TestGame.Restart());
		Assert.Contains("Purchase validated", log);
		Assert.DoesNotContain("Exception", log);
		Assert.Empty(IAP.androidPurchasedItems);
	}

	[Fact]
	public void PurchaseStillOwnedFromBeforeDoesNotEndThePurchaseInProgress()
	{
		BuyWhileServerIsDown();
		string log = TestGame.Log(() =>
		{
			GameManager.Instance.BuyPackage(TestGame.Pack("pack_bonus_150"));
			// Reloading products while a new purchase runs sees the old owned purchase, and still
			// only one result line may follow.
			IAPStoreManager.Instance.LoadProducts(null);
			TestGame.Frames(5);
		});
		Assert.Single(log.Split('\n'), l => l.StartsWith("Purchase of"));
	}
}
