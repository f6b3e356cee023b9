using System;

/// <summary>
/// A running timer of the player's. TimeLeft counts down in whole seconds to EndTime.
/// </summary>
public class QueueTimer
{
	public DateTime EndTime;
	public int Duration;

	public int TimeLeft
	{
		get { return Math.Max(0, (int)Math.Ceiling((EndTime - DateTime.Now).TotalSeconds)); }
	}
}

public class UpgradeBuildingTimer : QueueTimer { }
public class TrainTroopsTimer : QueueTimer { }
public class ResearchTimer : QueueTimer { }
public class DailyQuestTimer : QueueTimer { }
public class AllianceQuestTimer : QueueTimer { }
public class VipQuestTimer : QueueTimer { }
public class UpgradeHeroEquipmentTimer : QueueTimer { }
public class HealTroopsTimer : QueueTimer { }
public class MarchTimer : QueueTimer { }
