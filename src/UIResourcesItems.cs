using UnityEngine;

/// <summary>
/// The items window. It holds the row prefabs for the player's items and the store's.
/// </summary>
public class UIResourcesItems : MonoBehaviour
{
	public GameObject myItemPrefab;
	public GameObject storeItemPrefab;
}
