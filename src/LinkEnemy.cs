/*
 * An enemy that can be chained to siblings by a LinkController and stays immune while any link
 * segment next to it is intact. The master reads the link count and picks a non-crossing path of
 * free positions with LinkMaker. It spawns one sibling per further vertex and, once staying,
 * numbers the segments and hands the chain to its controller. Link events then clear the segment
 * ids each enemy holds. An enemy whose neighbouring segments are both gone, or whose whole link
 * broke, takes damage again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LinkEnemy : Enemy
{
    [Header("LinkEnemy Config")]
	public bool IsLinkBoss;

	public string SiblingPrefab;
    public string SiblingBundle;
	public Transform LinkStart;
	/// <summary>
	/// These are the indices of the segments before and after this enemy in the chain, or -1 when
	/// there is none or it has broken.
	/// </summary>
	[HideInInspector]
	public int PrevLinkId;
	[HideInInspector]
	public int NextLinkId;

	public GameObject LinkPrefab;
	public LinkController _linkController;

	public bool IsMaster;

	protected List<LinkEnemy> _siblingEnemies;
	protected int _linksAmount;
	protected bool _isLinkActive = true;

	protected override void Start()
	{
		base.Start();
	    EnemyEvents.OnLinkBroken += LinkBroken;
	    EnemyEvents.OnLinkPartialBroken += LinkPartialBroken;
	}

	private void OnDestroy()
	{
		EnemyEvents.OnLinkBroken -= LinkBroken;
		EnemyEvents.OnLinkPartialBroken -= LinkPartialBroken;
	}

	public override void SetupGame(BaseLevelDTO dto)
	{
		if(IsMaster)
		{
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}

	void LinkBroken()
	{
		if(IsLinkBoss)
		{
			DisappearOverSeconds();
		}
		
		if(gameObject.activeSelf)
		{
			_isLinkActive = false;
		}
	}

	/// <summary>
	/// Example: sibling 1 holds Prev 1 and Next 2. Breaking segment 1 sets Prev to -1, and the
	/// sibling stays immune until segment 2 breaks too. The master starts with Prev -1, so breaking
	/// segment 0 frees it at once. The direction flag is not used here.
	/// </summary>
	void LinkPartialBroken(int index, bool up)
	{
		if(gameObject.activeSelf)
		{
			if(index == PrevLinkId)
			{
				PrevLinkId = -1;
			}
			else if(index == NextLinkId)
			{
				NextLinkId = -1;
			}
			
			if(PrevLinkId == -1 && NextLinkId == -1)
			{
				_isLinkActive = false;
			}
		}
	}

	public override void ConfigEnemy(SpawnPosition parent)
	{
		ResetValues();

		if(IsMaster)
		{
			if(_linkController == null)
			{
				GameObject linkGO = GameObject.Instantiate(LinkPrefab);
				_linkController = linkGO.GetComponent<LinkController>();
			}
			_linkController.transform.parent = this.transform.parent;
			// The controller sits beside the master under the same parent, raised by MovementInY.
			_linkController.transform.localPosition = this.transform.localPosition + new Vector3(0.0f, Config.MovementInY, 0.0f); //Posición del controller

			_linksAmount = Config.Hold_AmountOfSiblingsToSpawn;

			Dictionary<string, object> extraData;
			if(!string.IsNullOrEmpty(Midelio.Singleton<GameController>.Instance.Dto.ExtraData))
			{
				extraData = MiniJSON.Json.Deserialize(Midelio.Singleton<GameController>.Instance.Dto.ExtraData) as Dictionary<string, object>;
				if(extraData.ContainsKey("link"))
				{
					// A link value in the level's extra data JSON overrides the configured sibling
					// count.
					_linksAmount = int.Parse(extraData["link"].ToString());
				}
			}
			
			List<MappingPosition> path = new List<MappingPosition>();

			List<MappingPosition> positionsToUse = Midelio.Singleton<GameController>.Instance.GetAvailablePositions();

			// The path holds the master's own position plus one per sibling, so the count is
			// capped at the free positions plus one.
			if(positionsToUse.Count + 1 < _linksAmount)
			{
				_linksAmount = positionsToUse.Count + 1; //workaround, pero no estara del todo bien 
			}

			_linkController.InitConfig(_linksAmount);
			// path starts with the master's position. If no non-crossing path of that length
			// exists, it stays empty and no siblings spawn.
			LinkMaker.RandomPath(path, positionsToUse, _linksAmount, Midelio.Singleton<GameController>.Instance.GetMappingPosition(parent)); //se pispea si tira index out of bounds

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
				_siblingEnemies.Add((LinkEnemy)Midelio.Singleton<GameController>.Instance.SpawnSpecificEnemyAtPosition(SiblingBundle, SiblingPrefab, path[i].WorldPosition, _isTutorial)); 
			}
		}

		base.ConfigEnemy(parent);
	}

	public void ConfigEnemy(SpawnPosition parent, GorillaPhase phase)
	{
		base.ConfigEnemy(parent);
	}

	/// <summary>
	/// Segment ids are assigned just before the link is shown: the master's segment is 0 and
	/// sibling i sits between segments i and i + 1. Enabling waits one frame after configuration.
	/// </summary>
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

		StartCoroutine(base.StayForSeconds());
		yield return new WaitForEndOfFrame();
	}

	protected override IEnumerator MoveAndDestroyAfterSeconds()
	{
		// Every link enemy leaving this way raises this event, but the controller reacts only
		// while it is still subscribed.
		EnemyEvents.LinkSurvived();
		yield return base.MoveAndDestroyAfterSeconds();
	}

	public override bool Smash(float damage, bool hitByPlayer)
	{
		if(_isLinkActive)
		{
			return false;
		}
		return base.Smash(damage, hitByPlayer);
	}

	public override bool CanTakeDamage()
	{
		return !_isLinkActive; //If link is still active, no damage is taken
	}

	/// <summary>
	/// Freezing gets through an active link only when the caller asks to ignore defense.
	/// </summary>
	public override void Freeze(float seconds, bool canFreezeSheep, bool canIgnoreDefense)
	{
		if(!_isLinkActive || canIgnoreDefense)
		{
			base.Freeze(seconds, canFreezeSheep, canIgnoreDefense);
		}
	}

	/// <summary>
	/// Called on each configuration so that a reused enemy starts protected again.
	/// </summary>
	protected virtual void ResetValues()
	{
		_isLinkActive = true;
	}
}
