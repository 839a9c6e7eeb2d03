/*
 * Holds a hammer's active and passive skills and turns smashes and holds into damage on enemies.
 * ConfigureHammer, called by Hammer, stores the hammer instance, clears the buff list for the
 * player's hammer, instantiates skill prefabs from the "skills" bundle and then raises
 * OnHammerIsReady. Whenever BuffController reports a change, the instance is reset and each buff
 * of the same side is reapplied, so buff effects are rebuilt from scratch rather than stacked.
 * Passives get HAMMER_HIT and SKILL_USE triggers through SendSkillTrigger, while the active
 * skill's cooldown counts down in Update.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class Hammer_Damage : MonoBehaviour
{
	Hammer_Instance _currentHammer;
	[HideInInspector]
	public Skill_Gameplay Active;
	[HideInInspector]
	public List<Skill_Gameplay> Passives;
	/// <summary>
	/// Seconds until the active skill can be used again; it keeps falling below zero, and UseSkill
	/// only needs it at or below 0.
	/// </summary>
	float _activeSkillCdn;
	bool _isPlayerHammer;
	public bool IsPlayerHammer {
		get { return this._isPlayerHammer; }
	}

	/// <summary>
	/// Remaining cooldown as a fraction, floored at 0: 5 seconds left of a 20-second cooldown gives
	/// 0.25. Needs Active to be set.
	/// </summary>
	public float GetSkillCooldownPercentage
	{
		get { return Mathf.Max(0, (_activeSkillCdn/Active.SkillModel.Cooldown)); }
	}

	public static Action<Hammer_Damage> OnHammerIsReady;

	void OnEnable()
	{
		BuffController.OnBuffListChanged += ResetHammerValues;
	}

	private void OnDisable()
	{
		BuffController.OnBuffListChanged -= ResetHammerValues;
	}

	void ResetHammerValues(List<Skill_Buff> buffList)
	{
		if (_currentHammer != null)
		{
			_currentHammer.ResetHammerInstance();
			foreach(Skill_Buff buff in buffList)
			{
				if (buff.IsPlayer == this.IsPlayerHammer)
				{
					buff.ApplyBuff(_currentHammer);
				}
			}
		}
	}

	public void ConfigureHammer(Hammer_Instance hammer, bool isPlayer)
	{
		_isPlayerHammer = isPlayer;
		_currentHammer = hammer;

		// Configuring a non-player hammer leaves the shared buff list untouched.
		if (this._isPlayerHammer)
        {
            BuffController.ResetBuffList();
        }
		ConfigActiveSkills();
		ConfigPassiveSkills();

		if (OnHammerIsReady!=null)
		{
			OnHammerIsReady(this);
		}
	}

	void ConfigActiveSkills()
	{
		if (_currentHammer.GetActiveSkill() != null)
		{
			GameObject skillPfb = SAssetBundles.LoadPrefab(
				"skills", _currentHammer.GetActiveSkill().ID);

			if (skillPfb != null)
			{
				GameObject skill = Instantiate(skillPfb);
				Active = skill.GetComponent<Skill_Gameplay>();
				Active.ConfigSkill(
					_currentHammer.GetActiveSkill(),
					_currentHammer,
					this._isPlayerHammer);
			}
			else
			{
				Debug.LogError("Hammer Damage :: Couldn't find Skill Active Prefab" + _currentHammer.GetActiveSkill().ID);
			}
		}
	}

	void ConfigPassiveSkills()
	{
		Passives = new List<Skill_Gameplay>();
		Skill_Model[] hammerPassives = _currentHammer.GetPassiveSkills();

		if (hammerPassives != null)
		{
			foreach (var passiveSkill in hammerPassives)
			{
				GameObject skillPfb = SAssetBundles.LoadPrefab(
					"skills", passiveSkill.ID);

				if (skillPfb != null)
				{
					GameObject skill = Instantiate(skillPfb);
					Skill_Gameplay skillGp = skill.GetComponent<Skill_Gameplay>();
					if (skillGp != null)
					{
						skillGp.ConfigSkill(passiveSkill, _currentHammer, this._isPlayerHammer);
						// Passive effects are applied once here; prefabs without a Skill_Gameplay
						// are not kept.
						skillGp.ApplyPassiveEffect(_currentHammer);
						Passives.Add(skillGp);
					}
				}
				else
				{
					Debug.LogError("Hammer Damage :: Couldn't find Skill Passive Prefab" + passiveSkill.ID);
				}
			}
		}
	}

	public void SmashEnemy(Enemy en, bool isPlayer)
	{
		// Damage is first adjusted by hammer versus enemy affinity; defense is bypassed while
		// CanIgnoreDefense is set.
		float dmg = AfinnityController.ApplyAfinnity(
			_currentHammer.BaseHammer.Affinity, 
			en.Config.Affinity, _currentHammer.Damage);

        bool wasHit = false;

        if (_currentHammer.CanIgnoreDefense)
        {
			wasHit = en.TrueDamage(dmg, isPlayer);
        }
        else
        {
			wasHit = en.Smash(dmg, isPlayer);   
        }


        // Passives are triggered before CanFreeze is read, so a passive that sets it during the
        // trigger affects this same hit.
        if (wasHit)
        {
            SendSkillTrigger(Enum_SkillTrigger.HAMMER_HIT);
            if (_currentHammer.CanFreeze)
            {
                en.Freeze(_currentHammer.OnHitFreezeDuration, false, _currentHammer.CanIgnoreDefense); 
            }
        }
        
	}

	public void HoldEnemy(Enemy en, bool isPlayer)
	{
		float dmg = AfinnityController.ApplyAfinnity(
			_currentHammer.BaseHammer.Affinity, 
			en.Config.Affinity, _currentHammer.HoldDamage);

		en.Hold (dmg, isPlayer);
	}


	void Update()
	{
		_activeSkillCdn -= Time.deltaTime;
	}

	public void UseSkill()
	{
		if (_activeSkillCdn <= 0)
		{
			Active.HandleUse(_currentHammer);
			SendSkillTrigger(Enum_SkillTrigger.SKILL_USE);
			// The full cooldown is restored only when a use went through.
			_activeSkillCdn = Active.SkillModel.Cooldown;
		}
	}

	public void SendSkillTrigger(Enum_SkillTrigger trigger)
	{
		foreach (Skill_Gameplay skill in Passives)
		{
			skill.Trigger(trigger, _currentHammer);
		}
	}
}
