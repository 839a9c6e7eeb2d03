/*
 * Asks SPlayfab to collect the "login" reward whenever OnClick runs.
 */
using UnityEngine;

public class GiveXpOnClick : MonoBehaviour
{
	public int XpAmount;
	void OnClick()
	{
		SPlayfab.CollectReward("login", null, null);
	}
}
