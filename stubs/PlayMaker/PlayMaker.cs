// Stand-in for PlayMaker: the state machine component and the one setting the game's scripts use.
using System;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class Fsm
	{
		public bool RestartOnEnable;
	}
}

public class PlayMakerFSM : MonoBehaviour
{
	public Fsm Fsm = new Fsm();
}
