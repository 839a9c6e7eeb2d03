/*
 * Tracks whether a level's goal is met. Each BaseObjective subclass answers IsObjectiveComplete
 * with 1 for the player, -1 for the opponent or 0 for neither. ObjectiveController picks one by
 * the DTO's LevelObjective and fills its targets from the Objective_Data JSON. It then updates the
 * counters from scoring, kill, capture and damage events and raises GameEvents.ObjectiveCompleted
 * as soon as a points, kill or collect objective returns non-zero. GameController reads the same
 * result to decide win or loss.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public abstract class BaseObjective
{
	public abstract int IsObjectiveComplete();
}

public class PointsObjective : BaseObjective
{
	public int Points;
	
	public int CurrentPoints_Player;
	public int CurrentPoints_Opponent;

	//-1 = Opponent
	//0 = no one
	//1 = player
	public override int IsObjectiveComplete()
	{
		// The player is checked first, so when both sides have reached the target the player wins;
		// e.g. Points 100, player 100, opponent 120 returns 1.
		if (CurrentPoints_Player >= Points)
		{
			return 1;
		}
		
		if (CurrentPoints_Opponent >= Points)
		{
			return -1;
		}
        
		return 0;
	}
}

public class CollectObjective : BaseObjective
{
	public string What;
	public int Amount;
	
	public int CurrentCollects_Player;
	public int CurrentCollects_Opponent;
	
	//-1 = Opponent
	//0 = no one
	//1 = player
	public override int IsObjectiveComplete()
	{
		if (CurrentCollects_Player >= Amount)
		{
			return 1;
		}
		
		if (CurrentCollects_Opponent >= Amount)
		{
			return -1;
		}
        
		return 0;
	}
}

public class KillObjective : BaseObjective
{
	public string What;
	public int Amount;
	
	public int CurrentKills_Player;
	public int CurrentKills_Opponent;
	
	//-1 = Opponent
	//0 = no one
	//1 = player
	public override int IsObjectiveComplete()
	{
		if (CurrentKills_Player >= Amount)
		{
			return 1;
		}
		
		if (CurrentKills_Opponent >= Amount)
		{
			return -1;
		}
        
		return 0;
	}
}

public class MaxPointsObjective : BaseObjective
{
	/// <summary>
	/// Always 0, so this objective never raises ObjectiveCompleted and never counts as a win in
	/// GameController's DetermineResult.
	/// </summary>
	public override int IsObjectiveComplete()
	{
		return 0;
		}
}

public class ObjectiveController : MonoBehaviour
{
	/// <summary>
	/// Chooses which handlers act and which concrete type ObjectiveProgress is cast to.
	/// </summary>
	protected Objective CurrentObjective;
	protected BaseObjective ObjectiveProgress;
	
	/// <summary>
	/// Subscribes as soon as the component is added, before ParseObjective runs; each handler
	/// checks CurrentObjective before casting ObjectiveProgress.
	/// </summary>
	void OnEnable()
	{
		GameEvents.OnPointsScored += PointsScored;
		GameEvents.OnEnemyKilled += EnemyKilled;
		EnemyEvents.OnSheepCaptured += SheepCaptured;
		GameEvents.OnTookDamage += TookDamage;
	}
	
	void OnDisable()
	{
		GameEvents.OnPointsScored -= PointsScored;
		GameEvents.OnEnemyKilled -= EnemyKilled;
		EnemyEvents.OnSheepCaptured -= SheepCaptured;
		GameEvents.OnTookDamage -= TookDamage;
	}
	
	/// <summary>
	/// JsonUtility fills the public fields of the chosen type, so Objective_Data keys must match
	/// names such as Points, What and Amount. SURVIVE starts from the player's health instead of
	/// JSON. Any other value leaves ObjectiveProgress null, and IsObjectiveComplete would then
	/// throw.
	/// </summary>
	public void ParseObjective(BaseLevelDTO baseDTO)
	{
		CurrentObjective = baseDTO.LevelObjective;

		if (CurrentObjective == Objective.DEFAULT)
		{
			ObjectiveProgress = JsonUtility.FromJson<PointsObjective>(baseDTO.Objective_Data);
		}
		else if (CurrentObjective == Objective.KILL)
		{
			ObjectiveProgress = JsonUtility.FromJson<KillObjective>(baseDTO.Objective_Data);
		}
		else if (CurrentObjective == Objective.COLLECT)
		{
			ObjectiveProgress = JsonUtility.FromJson<CollectObjective>(baseDTO.Objective_Data);
		}
		else if (CurrentObjective == Objective.SURVIVE)
		{
			ObjectiveProgress = new SurviveObjective(SPlayfab.GetPlayerHealth());
		}
		else if (CurrentObjective == Objective.MAX_POINTS)
		{
			ObjectiveProgress = new MaxPointsObjective();
		}
	}
	
	public int IsObjectiveComplete ()
	{
		return ObjectiveProgress.IsObjectiveComplete ();
	}
	
	private void PointsScored(int playerId, int points)
	{
		if (CurrentObjective == Objective.DEFAULT)
		{
			PointsObjective _pointsObjective = (PointsObjective)ObjectiveProgress;
			
			if (playerId == 0 || playerId == -1)
			{
				// playerId -1 applies to both sides, and each total is floored at 0, so 3 points
				// plus -5 becomes 0.
				_pointsObjective.CurrentPoints_Player = Math.Max(0, _pointsObjective.CurrentPoints_Player + points);
			}
			
			if (playerId == 1 || playerId == -1)
			{
				_pointsObjective.CurrentPoints_Opponent = Math.Max(0, _pointsObjective.CurrentPoints_Opponent + points);
			}

			if (IsObjectiveComplete () != 0)
			{
				GameEvents.ObjectiveCompleted();
			}
		}
		
		//No need to add anything for the 'max points' objective because it just need the final score
		//which we have in the GameController (?)
	}
	
	private void EnemyKilled(Enemy en, bool wasHitByPlayer)
	{
		if (CurrentObjective == Objective.KILL)
		{
			KillObjective _killObjective = (KillObjective)ObjectiveProgress;
			// Only kills of the named type count, compared with the enemy's NameInPlayfab.
			if (_killObjective.What == en.NameInPlayfab)
			{
				if (wasHitByPlayer)
				{
					_killObjective.CurrentKills_Player++;
				}
				else
				{
					_killObjective.CurrentKills_Opponent++;
				}

				if (IsObjectiveComplete () != 0)
				{
					GameEvents.ObjectiveCompleted();
				}
			}
		}
	}
	
	private void SheepCaptured(Enemy en, bool wasHitByPlayer)
	{
		if (CurrentObjective == Objective.COLLECT)
		{
			CollectObjective _collectObjective = (CollectObjective)ObjectiveProgress;
			
			// Any capture counts, credited to the player or the opponent by who captured it.
			if (wasHitByPlayer)
			{
				_collectObjective.CurrentCollects_Player++;
			}
			else
			{
				_collectObjective.CurrentCollects_Opponent++;
			}

			if (IsObjectiveComplete () != 0)
			{
				GameEvents.ObjectiveCompleted();
			}
		}
	}
	
	/// <summary>
	/// Survive health changes only here and never raises ObjectiveCompleted; the health UI
	/// refreshes on every damage event whatever the objective.
	/// </summary>
	private void TookDamage(float damage)
	{
		if(CurrentObjective == Objective.SURVIVE)
		{
			SurviveObjective _surviveObjective = (SurviveObjective)ObjectiveProgress;
			_surviveObjective.CurrentHealth -= damage;
		}
		Midelio.Singleton<GameUI>.Instance.UpdatePlayerHealth();
	}
}

public class SurviveObjective : BaseObjective
{
	public float CurrentHealth;

	public SurviveObjective(float health)
	{
		this.CurrentHealth = health;
	}
	
	/// <summary>
	/// Returns 1 while health stays above 0 and 0 otherwise, never -1.
	/// </summary>
	public override int IsObjectiveComplete()
	{
		if(CurrentHealth > 0)
		{
			return 1;
		}

		return 0;
	}
}
