/*
 * Gates every trigger attempt on world WorldId's played-level count equalling LevelsPlayed
 * exactly; fewer or more blocks it.
 */
using UnityEngine;

public class LevelsPlayedTrigger : Midelio.BFTutorialTrigger
{

	public int WorldId;
	public int LevelsPlayed;

	public override void TryTriggerAction(Midelio.BFTutorialTriggerConfig cfg)
	{
		if(Midelio.Singleton<CPlayerProgress>.Instance.GetWorldProgress(WorldId).PlayedLevels == LevelsPlayed)
		{
			base.TryTriggerAction(cfg);
		}
	}	
}
