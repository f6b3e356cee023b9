/*
 * Lists items in a grid, choosing each row's prefab by quantity; subclasses supply the refresh
 * coroutine, ClearWindow and the fill of each row, and DisplayContent repositions the grid once
 * after adding all rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list of item rows: the player's items from myItemPrefab, the store's from
/// storeItemPrefab.
/// </summary>
public abstract class UIScrollableUIItemsList : MonoBehaviour
{
	public UIGrid grid;
	public UIScrollView scrollView;
	public GameObject myItemPrefab;
	public GameObject storeItemPrefab;

	public void RefreshView()
	{
		StartCoroutine(IRefreshView());
	}

	public abstract IEnumerator IRefreshView();

	public abstract Vector3 ClearWindow();

	protected abstract List<KeyValuePair<string, UIItem>> GetAddedObjects();

	protected virtual void SetupAddedItem(GameObject go)
	{
	}

	protected abstract void SetMyItem(Item item, UIItem uiItem);

	public void DisplayContent(List<Item> items, bool hasBuyButton)
	{
		ClearWindow();
		foreach (Item item in items)
		{
			// Quantity 0 or less gives a store row: 3 gives myItemPrefab, 0 gives storeItemPrefab.
			GameObject go = NGUITools.AddChild(grid.gameObject, item.Quantity > 0 ? myItemPrefab : storeItemPrefab);
			SetupAddedItem(go);
			SetMyItem(item, go.GetComponent<UIItem>());
		}
		grid.Reposition();
	}
}
