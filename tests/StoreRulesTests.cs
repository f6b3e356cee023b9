/*
 * Checks store rules that need little or no scene. It covers which Stores values count as Google
 * Play or Korean, how a payment node fills a purchase, how product timers clamp, and how the
 * PlayerPrefs retry queue grows and is replayed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Prime31;
using SimpleJson;
using UnityEngine;
using Xunit;

public class StoreRulesTests
{
	[Fact]
	public void StoresAreGooglePlayOrKorean()
	{
		Assert.True(IAPStoreManager.Stores.GoogleIOS.IsGooglePlay());
		Assert.True(IAPStoreManager.Stores.GoogleKoreea.IsGooglePlay());
		Assert.False(IAPStoreManager.Stores.OneStore.IsGooglePlay());
		Assert.False(IAPStoreManager.Stores.NAVER.IsGooglePlay());
		Assert.True(IAPStoreManager.Stores.GoogleKoreea.IsKoreea());
		Assert.True(IAPStoreManager.Stores.NAVER.IsKoreea());
		Assert.False(IAPStoreManager.Stores.GoogleIOS.IsKoreea());
		Assert.False(IAPStoreManager.Stores.OneStore.IsKoreea());
	}

	[Fact]
	public void PaymentNodeMapsOntoPurchaseFieldsAndLeavesMissingOnesOut()
	{
		// A numeric paymentSeq becomes the string order id, and the signature, which is absent
		// from the node, stays null.
		JSONNode payment = JSONNode.Parse("{\"productCode\":\"pack_a\",\"originalPurchaseAsJsonText\":\"{}\",\"paymentSeq\":77}");
		GooglePurchase purchase = new InAppTransaction().PartialSetUp(payment).Transaction;
		Assert.Equal("pack_a", purchase.productId);
		Assert.Equal("{}", purchase.originalJson);
		Assert.Equal("77", purchase.orderId);
		Assert.Null(purchase.signature);
	}

	[Fact]
	public void TimersClampAtZeroAndNeedAStartDate()
	{
		IAPStoreProduct running = Product(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1));
		Assert.True(running.HasTimer);
		// The range allows for time passing between building the product and reading it, and a
		// product that has already started has StartsIn 0.
		Assert.InRange(running.TimeLeft, 3590, 3600);
		Assert.Equal(0, running.StartsIn);
		IAPStoreProduct ended = Product(DateTime.Now.AddHours(-2), DateTime.Now.AddHours(-1));
		Assert.Equal(0, ended.TimeLeft);
		IAPStoreProduct noStart = Product(default(DateTime), DateTime.Now.AddHours(1));
		// Without a start date there is no timer, and TimeLeft is 0 even though the end is an hour
		// away.
		Assert.False(noStart.HasTimer);
		Assert.Equal(0, noStart.TimeLeft);
	}

	static IAPStoreProduct Product(DateTime start, DateTime end)
	{
		// Only the start and end vary between products built here.
		return new IAPStoreProduct(IAPStoreProduct.PackType.Normal, "1", "pack_a", "Pack", 0, 0, new List<StoreProductDisplay>(), new JSONArray(), false, start, end);
	}

	[Fact]
	public void RetryQueueAppendsAfterTheCountAndSkipsBlankedSlots()
	{
		TestGame.Reset("{\"server\":{\"config\":{\"catalog\":[]}}}");
		IAPStoreManager manager = new GameObject("store").AddComponent<IAPStoreManager>();
		// The count says two, but slots 1 and 2 are never written; the new entry goes to slot
		// count + 1, here 3.
		PlayerPrefs.SetInt("nNumberOfUnvalidatedTransactions", 2);
		manager.AddTransactionToBeLaterValidated(new InAppTransaction().PartialSetUp("pack_a", "{\"a\":1}", "sig"), "1");
		Assert.Equal(3, PlayerPrefs.GetInt("nNumberOfUnvalidatedTransactions"));
		Assert.Equal("{\"a\":1}", PlayerPrefs.GetString("OriginalJson_UnvalidatedTransaction3"));
		Assert.Equal("1", PlayerPrefs.GetString("ProductBackendId_UnvalidatedTransaction3"));

		string log = TestGame.Log(() => { manager.ValidateUnvalidatedTransactions(); TestGame.Frames(3); });
		// Only the written slot starts a validation, and the blank slots are skipped.
		Assert.Single(Regex.Matches(log, "Starting Purchase validation"));
	}
}
