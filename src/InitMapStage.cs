/*
 * Map stage that advances right after configuring when the player has no played level recorded.
 */
using Midelio;
using UnityEngine;

public class InitMapStage : BFTutorialStage
{	
	public override void Config(TutorialConfig config)
	{
		base.Config(config);
		if(Singleton<CPlayerProgress>.Instance.PlayedLevel == null)
		{
			Next();
		}
	}
}
