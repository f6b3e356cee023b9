/*
 * On enable, finds the landmark at the active kingdom tile's grid position and shows its name and
 * a bonus line built as "Bonus: +" plus value, "% " and the bonus name.
 */
using I2.Loc;
using UnityEngine;

public class UILandmarkTileModal : MonoBehaviour
{
	public UILabel modalTitle;
	public UILabel modalBonus;
	private MapCacheResource cacheResource;
	private Landmark activeLandmark;

	private void OnEnable()
	{
		this.GetLandmark();
		this.modalTitle.text = this.activeLandmark.Name;
		this.modalBonus.text = UILandmarkTileModal.GetLandmarkTileBonus(this.activeLandmark.ID);
	}

	public static string GetLandmarkTileBonus(uint landmarkID)
	{
		Game.LandmarkBonus landmarkBonus = Game.LandmarkBonuses[landmarkID];
		return ScriptLocalization.Bonus + ": +" + landmarkBonus.BonusValue + "% " + Bonuses.Names[landmarkBonus.BonusID];
	}

	private void GetLandmark()
	{
		if (GameManager.Instance.activeKingdomTile != null)
		{
			this.cacheResource = GameManager.Instance.activeKingdomTile.cacheResource;
			// There is no break, so the last matching landmark wins; with no active tile or no
			// match, activeLandmark keeps its earlier value, null on first enable.
			for (int i = 0; i < Game.KingdomLandmarks.Length; i++)
			{
				if (Game.KingdomLandmarks[i].Coordinates == this.cacheResource.GridPosition)
				{
					this.activeLandmark = Game.KingdomLandmarks[i];
				}
			}
		}
	}
}
