using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item of the catalog, with the player's quantity. A speed-up item takes Seconds off a timer.
/// </summary>
public class Item
{
	public int Id;
	public string Name = string.Empty;
	public string Icon = string.Empty;
	public int Quantity;
	public int Seconds;
	public bool InStore;
	public ItemsHandler.ItemCategory Category;

	/// <summary>
	/// Fills the row. Its use button takes Seconds off the row's timer and spends one item; with
	/// showDialogue it first asks through the confirmation modal.
	/// </summary>
	public void SetItemForDisplay(UIItem uiItem, bool showDialogue)
	{
		uiItem.Item = this;
		uiItem.nameLabel.text = Name;
		uiItem.quantityLabel.text = Quantity.ToString();
		uiItem.description.text = "-" + Utils.FormatTime(Seconds);
		if (uiItem.useButton == null)
			return;
		EventDelegate.Set(uiItem.useButton.onClick, delegate
		{
			if (!showDialogue)
			{
				Use(uiItem);
				return;
			}
			UIGeneralModalWithConfirmation modal = GameManager.Instance.uiModals.confirmationModal;
			modal.SetValues(delegate { Use(uiItem); modal.CloseModal(); }, modal.CloseModal, Name, uiItem.description.text);
			modal.CustomizeForSpeedUp();
			UIModal.Instance.Show(modal.gameObject);
		});
	}

	void Use(UIItem uiItem)
	{
		if (Quantity <= 0 || uiItem.Timer == null)
			return;
		uiItem.Timer.EndTime = uiItem.Timer.EndTime.AddSeconds(-Seconds);
		Quantity--;
		uiItem.quantityLabel.text = Quantity.ToString();
	}
}

public class ItemMarchSpeedUp : Item
{
}

public class ItemsHandler
{
	public enum ItemCategory
	{
		None,
		Speedup,
	}

	public List<Item> All = new List<Item>();

	public Item GetItem(string id)
	{
		return All.Find(x => x.Id.ToString() == id);
	}

	/// <summary>
	/// The items of that category that the player has or the store sells.
	/// </summary>
	public List<Item> GetMyAndStoreItems(ItemCategory category)
	{
		return All.FindAll(x => x.Category == category && (x.Quantity > 0 || x.InStore));
	}
}
