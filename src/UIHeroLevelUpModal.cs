/*
 * Fills the hero level-up labels from Set's arguments: the current user's name after the lord
 * title, the level, the power and skill point gains with a leading plus, and the skill point
 * total.
 */
using I2.Loc;
using UnityEngine;

public class UIHeroLevelUpModal : MonoBehaviour
{
	public UILabel lordOfCityLabel;
	public UILabel heroLevel;
	public UILabel powerGainLabel;
	public UILabel skillPointsGainLabel;
	public UILabel totalSkillPointsLabel;

	public void Set(int level, int powerGain, int skillPointsGain, int totalSkillPoints)
	{
		this.lordOfCityLabel.text = ScriptLocalization.LordOfPlayerName + " " + Game.Instance.User.Name;
		this.heroLevel.text = ScriptLocalization.Level + " " + level;
		this.powerGainLabel.text = "+" + powerGain;
		this.skillPointsGainLabel.text = "+" + skillPointsGain;
		this.totalSkillPointsLabel.text = totalSkillPoints.ToString();
	}
}
