/*
 * On a lost game, resets the tutorial named by TutorialId, but only if it is the one currently
 * running; wins and other tutorials are left alone.
 */
using UnityEngine;
using Midelio;

public class GameLostResetTutorial : MonoBehaviour
{
    public string TutorialId;

    protected void OnEnable()
	{
		GameEvents.OnGameEndedWithResult += GameEnded;	
	}
	protected void OnDisable()
	{
		GameEvents.OnGameEndedWithResult -= GameEnded;
	}

	private void GameEnded(bool won)
	{
        if(!won)
        {
            if(Singleton<MidelioTutorial>.Instance.TutorialRunning == TutorialId)
            {
            	Singleton<MidelioTutorial>.Instance.ResetTutorial(TutorialId);
            }	
        }
	}
}
