/*
 * Holds the game's description of each purchasable pack: store and backend ids, display offerings,
 * items, price and an optional sale window. The price is filled in from store data after
 * construction. IsAvailable changes are broadcast through a static event with the product id.
 * IAPStoreProductAssetBundle marks packs whose promo art comes from an asset bundle, which is what
 * IAPStoreManager looks for when it loads bundles.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using SimpleJson;

/// <summary>
/// Holds the display data for one offering line of a pack.
/// </summary>
public class StoreProductDisplay
{
	public StoreProductDisplay(string buttonText, float priceDisplay)
	{
		ButtonText = buttonText;
		PriceDisplay = priceDisplay;
		// GoldDisplay has a private setter and no other assignment in this class, so it stays 0.
		GoldDisplay = 0;
	}

	public string ButtonText { get; private set; }
	public float PriceDisplay { get; private set; }
	public int GoldDisplay { get; private set; }

	public string displayText;
	public int displayAmount;
	public string displayIcon;
}

public class IAPStoreProduct
{
    public IAPStoreProduct()
    {

    }

    public IAPStoreProduct(PackType packType, 
                           string productBackendId, 
                           string productId, 
                           string packName, 
                           int goldAmount, 
                           int daysSubscription,
                           List<StoreProductDisplay> productOffering, 
                           JSONArray productItems, 
                           bool isUniqueOffer, 
                           DateTime startDate = default(DateTime),
						   DateTime endDate = default(DateTime),
						   string specialTitle = "",
						   string specialDescription = "",
						   DateTime expireTime = default(DateTime)
                           )
    {
        m_IsUniqueOffer = isUniqueOffer;
        m_PackType = packType;
        m_ProductBackEndId = productBackendId;
        m_ProductId = productId;
        m_PackName = packName;
        m_ProductOffering = productOffering;
		SpecialTitle = specialTitle;
		SpecialDescription = specialDescription;
		ProductItems = productItems;
		GoldAmount = goldAmount;
		DaysSubscription = daysSubscription;
		// The timer fields are kept only when startDate differs from default(DateTime), compared
		// by string form. Otherwise endDate and expireTime are dropped and HasTimer stays false.
		string st = startDate.ToString();
		if (st != new System.DateTime().ToString())
		{
			m_HasTimer = true;
			m_StartDate = startDate;
			m_EndDate = endDate;
			ExpireTime = expireTime;
		}
    }

    public int TimeLeft
    {
        get
        {
            // Seconds until EndDate, clamped to 0 through 1000000000. An end 90 seconds from now
            // gives 90, and a past end gives 0.
            return (int)Mathf.Clamp((float)(m_EndDate - DateTime.Now).TotalSeconds, 0, 1000000000);
        }
    }
    public int StartsIn
    {
        get
        {
            // Seconds until StartDate, clamped the same way, so a sale already started gives 0.
            return (int)Mathf.Clamp((float)(m_StartDate - DateTime.Now).TotalSeconds, 0, 1000000000);
        }
    }
    public string ProductId
    {
        get { return m_ProductId; }
    }
    public string ProductBackEndId
    {
        get { return m_ProductBackEndId; }
    }
    /// <summary>
    /// Empty until LoadProducts copies the store price into it.
    /// </summary>
    public string Price
    {
        get { return m_Price; }
        set { m_Price = value; }
    }
	public string SpecialTitle
	{
		get;
		private set;
	}
	public string SpecialDescription
	{
		get;
		private set;
	}
    public string PackName
    {
        get { return m_PackName; }
    }
    public PackType Type
    {
        get { return m_PackType; }
    }
    public List<StoreProductDisplay> ProductOffering
    {
        get { return m_ProductOffering; }
    }
    public JSONArray ProductItems
    {
		get;
		private set;
    }
    public bool IsUniqueOffer
    {
        get { return m_IsUniqueOffer; }
        set { m_IsUniqueOffer = value; }
    }
    public bool IsAvailable
    {
        get { return m_IsAvailable; }
        // Every assignment raises offerStatusChanged, even when the value does not change.
        set { 
				m_IsAvailable = value;
				if (offerStatusChanged != null)
				{
					offerStatusChanged(m_ProductId);
				}
        	}
    }
    public DateTime StartDate
    {
        get { return m_StartDate; }
    }
    public DateTime EndDate
    {
        get { return m_EndDate; }
    }
	public DateTime ExpireTime {
		get;
		private set;
	}
    public bool HasTimer
    {
        get { return m_HasTimer; }
    }
    public int GoldAmount
    {
        get;
        private set;
    }

    public int DaysSubscription
    {
        get;
        private set;
    }

    public enum PackType
    {
        None,
        Normal,
        Special,
        SpecialCustom,
		Subscription
    }

    /// <summary>
    /// The bonus packs, each value the pack's backend id.
    /// </summary>
    public enum BackEndPackType
    {
        Pack50percentBonus = 11,
        Pack150percentBonus = 12,
        Pack160percentBonus = 13,
        Pack180percentbonus = 14,
        Pack200percentBonus = 15,
        Pack250percentBonus = 16,
        Pack300percentBonus = 17
    }

    /// <summary>
    /// Static, so one subscriber hears changes for every product, told apart by product id.
    /// </summary>
    public static event Action<string> offerStatusChanged;

    protected PackType m_PackType;

	private string m_ProductId = string.Empty;
    private string m_ProductBackEndId = string.Empty;
    private string m_Price = string.Empty;
    private string m_PackName = string.Empty;
    /// <summary>
    /// Products start out available.
    /// </summary>
    private bool m_IsAvailable = true;
    private List<StoreProductDisplay> m_ProductOffering;
    private bool m_IsUniqueOffer;
    private DateTime m_StartDate;
    private DateTime m_EndDate;
    private bool m_HasTimer;
}

/// <summary>
/// Its type alone marks a pack for promo asset bundle loading in IAPStoreManager.
/// </summary>
public class IAPStoreProductAssetBundle : IAPStoreProduct
{
    public IAPStoreProductAssetBundle()
    {

    }

    public IAPStoreProductAssetBundle(PackType packType, string productBackendId, string productId, string packName, int goldAmount, int daysSubscription, List<StoreProductDisplay> productOffering, JSONArray productItems, bool isUniqueOffer, DateTime startDate = default(DateTime), DateTime endDate = default(DateTime), string specialTitle = "", string specialDescription = "", DateTime expireTime = default(DateTime))
        : base(packType, productBackendId, productId, packName, goldAmount, daysSubscription, productOffering, productItems, isUniqueOffer, startDate, endDate, specialTitle, specialDescription, expireTime)
    {

    }
    public string DownloadPath
    {
        get { return m_DownloadPath; }
    }
    /// <summary>
    /// Declares its own SpecialTitle, which hides the base property when accessed through this
    /// type.
    /// </summary>
    public string SpecialTitle
    {
        get { return m_SpecialTitle; }
    }
    public string SpecialTitleDescription
    {
        get { return m_SpecialDescriptionTitle; }
    }
    public int FakeTimerDuration
    {
        get;
        set;
    }
    string m_DownloadPath;
    string m_SpecialTitle;
    string m_SpecialDescriptionTitle;
}
