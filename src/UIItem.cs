using UnityEngine;

/// <summary>
/// One item row. Item.SetItemForDisplay fills it.
/// </summary>
public class UIItem : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel quantityLabel;
	public UILabel description;
	public UIButton useButton;

	public Item Item { get; set; }
	public QueueTimer Timer { get; set; }
}
