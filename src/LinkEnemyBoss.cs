/*
 * A boss variant of the link enemy, configured from a boss phase instead of level data. The phase
 * sets the stay time and the link count, and the sibling list is returned to the caller. Its stay
 * routine builds the link like the base class but then idles in place instead of running the base
 * stay timer. Survival plays a disappear animation and reports the enemy as survived.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LinkEnemyBoss : LinkEnemy
{
	/// <summary>
	/// Hides the base overload with the same parameters. The link count is not capped by free
	/// positions here, and each spawned sibling must be a LinkEnemyBoss for the cast to succeed.
	/// </summary>
	public List<LinkEnemy> ConfigEnemy(SpawnPosition parent, GorillaPhase phase)
	{
		ResetValues();

		Config.WhackStayTime = phase.WCT;

		if(IsMaster)
		{
			if(_linkController == null)
			{
				GameObject linkGO = GameObject.Instantiate(LinkPrefab);
				_linkController = linkGO.GetComponent<LinkController>();
			}
			_linkController.transform.parent = this.transform.parent;
			_linkController.transform.localPosition = this.transform.localPosition + new Vector3(0.0f, Config.MovementInY, 0.0f); //Posición del controller
			
			List<MappingPosition> path = new List<MappingPosition>();

			var positionsToUse = Midelio.Singleton<GameController>.Instance.GetAvailablePositions();

			_linksAmount = phase.LE;

			_linkController.InitConfig(_linksAmount);
			LinkMaker.RandomPath(path, positionsToUse, _linksAmount, Midelio.Singleton<GameController>.Instance.GetMappingPosition(parent));

			if(_siblingEnemies == null)
			{
				_siblingEnemies = new List<LinkEnemy>();
			}
			else
			{
				_siblingEnemies.Clear();
			}

			for(int i = 1; i < path.Count; i++)
			{
				_siblingEnemies.Add((LinkEnemyBoss)Midelio.Singleton<GameController>.Instance.SpawnSpecificEnemyAtPosition(SiblingBundle, SiblingPrefab, path[i].WorldPosition, false)); 
			}
		}
		
		base.ConfigEnemy(parent, phase);

		return _siblingEnemies;
	}

	public override IEnumerator StayForSeconds()
	{
		if(IsMaster && _siblingEnemies.Count > 0)
		{
			PrevLinkId = -1;
			NextLinkId = 0;
			for(int i = 0; i < _siblingEnemies.Count; i++)
			{
				_siblingEnemies[i].PrevLinkId = i;
				_siblingEnemies[i].NextLinkId = i + 1;
			}
			_siblingEnemies[_siblingEnemies.Count - 1].NextLinkId = -1;

			_linkController.ConfigLinkController(this, _siblingEnemies);
			yield return new WaitForEndOfFrame();
			_linkController.EnableLink();
		}

		if(_anim != null)
        {
            _anim.state.SetAnimation(0, "Idle", true);
        }

		State = EnemyState.STAYING;

		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Hides the enemy in place through animation and state, turns off its hold particles, then
	/// raises EnemySurvived.
	/// </summary>
	protected override void HandleEnemySurvival()
	{
		if(_anim != null)
        {
            _anim.state.SetAnimation(0, "Disappear", false);
        }
		HoldParticles(false);
		State = EnemyState.HIDDEN;
		GameEvents.EnemySurvived(this);
	}
}
