/*
 * Applies point-based player skills to one car, through either an offline PlayerController or a
 * networked PlayerControllerNetwork, whichever constructor was used. Apply looks up the skill's
 * max points and a text value in SGConfigManager, then dispatches by id to one handler. Most
 * handlers scale the value by point/maxPoint, and many divide by 100 to turn a percent into a
 * fraction. Some handlers change car stats once. Others keep state in fields and subscribe to
 * gunner or car events, so the bonus follows new weapons, HP changes, missile hits and misses, or
 * kills.
 */
using UnityEngine;

public class PlayerSkill {
	private PlayerController pOffline;
	private PlayerControllerNetwork pOnline;
	private CarProperties carProps;
	private CarEventHandler carEvent;

	/// <summary>
	/// Merciless damage fraction and HP-fraction threshold, set by ApplyMercilessSkill and reused
	/// for each weapon added later.
	/// </summary>
	private float valueMercilessSkill;
	private float mercilessSkillHPCondition;

	/// <summary>
	/// Last Shot damage rate, HP-fraction threshold, and whether the bonus is currently on all
	/// weapons.
	/// </summary>
	private float valueIncreaseDamage;
	private float lastShotHPCondition;
	private bool isLastShot = false;

	private float valueOpportunistDamage;

	/// <summary>
	/// Piercing stacks, all as fractions: the increment per hit, the running total that a miss
	/// resets, and the cap.
	/// </summary>
	private float valuePiercingDamage;
	private float currentPiercingDamage = 0f;
	private float maxPiercingDamage;

	/// <summary>
	/// Bounty Hunter HP per kill, HP counted so far, and the total limit.
	/// </summary>
	private int valueBountyHunter;
	private int currentValueBountyHunter;
	private int maxValueBountyHunter;

	/// <summary>
	/// Only pOffline is set here, so pOnline stays null and every handler that branches on the
	/// controller takes the offline path.
	/// </summary>
	public PlayerSkill(PlayerController _pOffline)
	{
		pOffline = _pOffline;
		carProps = pOffline.carProps;
		carEvent = pOffline.carEvent;
	}

	/// <summary>
	/// Only pOnline is set here, so handlers take their networked branch.
	/// </summary>
	public PlayerSkill(PlayerControllerNetwork _pOnline)
	{
		pOnline = _pOnline;
		carProps = pOnline.carProps;
		carEvent = pOnline.carEvent;
	}

	/// <summary>
	/// point is not clamped to maxPoint, so more points than maxPoint scale a bonus past its
	/// configured value.
	/// </summary>
	public void Apply(int idSkill, int point)
	{
		int maxPoint = 1;
		string value = string.Empty;

		// When the preloaded array exists it is the only source; the configPlayerSkill table is
		// used only when that array is null.
		if(SGConfigManager.Instance.playerSkillProps != null)
		{
			bool isFind = false;
			for (int i = 0; i < SGConfigManager.Instance.playerSkillProps.Length; i++)
			{
				if(SGConfigManager.Instance.playerSkillProps[i].id == idSkill)
				{
					maxPoint = SGConfigManager.Instance.playerSkillProps[i].maxPoint;
					value = SGConfigManager.Instance.playerSkillProps[i].value;
					isFind = true;
					break;
				}
			}

			if(!isFind)
			{
				Debug.LogError("Cannot find player skill id = " + idSkill);
				return;
			}
		}
		else
		{
			ConfigPlayerSkillRecord record = SGConfigManager.configPlayerSkill.GetSkillByID(idSkill);
			if(record != null)
			{
				maxPoint = record.maxPoint;
				value = record.value;
			}
			else
			{
				Debug.LogError("Cannot find player skill id = " + idSkill);
				return;
			}
		}

		// Ids outside 1 to 15 match no case and change nothing.
		switch(idSkill)
		{
            case 1:
                ApplyMercilessSkill(value, point, maxPoint);
                break;
            case 2:
                ApplyPrecisionSkill(value, point, maxPoint);
                break;
            case 3:
                ApplyLastShotSkill(value, point, maxPoint);
                break;
            case 4:
                ApplyOpportunistSkill(value, point, maxPoint);
                break;
            case 5:
                ApplyPiercingSkill(value, point, maxPoint);
                break;
            case 6:
                ApplyArmorPlatingSkill(value, point, maxPoint);
                break;
            case 7:
                ApplyMoreSupportSkill(value, point, maxPoint);
                break;
            case 8:
                ApplySwiftnessSkill(value, point, maxPoint);
                break;
            case 9:
                ApplyAutoRepairSkill(value, point, maxPoint);
                break;
            case 10:
                ApplyBountyHunterSkill(value, point, maxPoint);
                break;
            case 11:
                ApplyRushHourSkill(value, point, maxPoint);
                break;
            case 12:
                ApplySentinelSkill(value, point, maxPoint);
                break;
            case 13:
                ApplyColdBloodedSkill(value, point, maxPoint);
                break;
            case 14:
                ApplySurgeSkill(value, point, maxPoint);
                break;
            case 15:
                ApplyHasteSkill(value, point, maxPoint);
                break;
		}
	}

	/// <summary>
	/// value holds "bonus;hpThreshold" as percents. For example, "20;30" with 2 of 4 points gives
	/// 20*2/4/100 = 0.1 bonus and a 0.3 threshold. A string with fewer than two parts applies
	/// nothing, and parts that fail to parse become 0.
	/// </summary>
	private void ApplyMercilessSkill(string value, int _pointSkill, int maxPoint)
	{
		string[] vals = value.Split(';');

		if(vals.Length >= 2)
		{
			float.TryParse(vals[0], out valueMercilessSkill);
			float.TryParse(vals[1], out mercilessSkillHPCondition);

			valueMercilessSkill = (valueMercilessSkill * _pointSkill) / maxPoint / 100f;
			mercilessSkillHPCondition = mercilessSkillHPCondition / 100f;

			//-------- do logic -------------
			carProps.gunner.OnAddedWeaponItem += AddMercilessSkillOnNewWeapon;

			// Main guns, held guns and grenade items each get their own MercilessSkillProp.
			// Weapons added later get one through AddMercilessSkillOnNewWeapon.
			for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
	        {
	        	carProps.gunner.mainGuns[i].bullet.mercilessSkill = new MercilessSkillProp(valueMercilessSkill, mercilessSkillHPCondition);
	        }

	        foreach (var item in carProps.gunner.ListGuns)
	        {
        		item.Value.bullet.mercilessSkill = new MercilessSkillProp(valueMercilessSkill, mercilessSkillHPCondition);	
	        }

	        foreach(var item in carProps.gunner.ListGrenadeItem)
	        {
	        	item.Value.bullet.mercilessSkill = new MercilessSkillProp(valueMercilessSkill, mercilessSkillHPCondition);
	        }
		}
	}

	void AddMercilessSkillOnNewWeapon( BaseGun gun )
	{
		gun.bullet.mercilessSkill = new MercilessSkillProp(valueMercilessSkill, mercilessSkillHPCondition);
	}

	/// <summary>
	/// The single value is a percent of missile critical rate; for example, "10" at 3 of 5 points
	/// adds 0.06. float.Parse throws on text that is not a number.
	/// </summary>
	private void ApplyPrecisionSkill(string value, int _pointSkill, int maxPoint)
	{
		float val = float.Parse(value);
		val = (val * _pointSkill) / maxPoint / 100f;

		//-------- do logic -------------
		carProps.criticalRateMissile += val;
	}

	/// <summary>
	/// Uses the same "bonus;threshold" percent format as Merciless. No weapon is changed here;
	/// CheckLastShot switches the bonus on and off as HP updates arrive.
	/// </summary>
	private void ApplyLastShotSkill(string value, int _pointSkill, int maxPoint)
	{
		string[] vals = value.Split(';');

		if(vals.Length >= 2)
		{
			float.TryParse(vals[0], out valueIncreaseDamage);
			float.TryParse(vals[1], out lastShotHPCondition);

			valueIncreaseDamage = (valueIncreaseDamage * _pointSkill) / maxPoint / 100f;
			lastShotHPCondition = lastShotHPCondition / 100f;

			//-------- do logic -------------
			carEvent.OnUpdateHPEvent += CheckLastShot;
			// A weapon added while the bonus is off is left unchanged; the next switch in
			// CheckLastShot covers it along with the rest.
			carProps.gunner.OnAddedWeaponItem += IncreaseLastShotDamageOnNewWeapon;
		}
	}

	void IncreaseLastShotDamageOnNewWeapon( BaseGun gun )
	{
		if(isLastShot)
		{
			gun.rateLastShotDamage = valueIncreaseDamage;
		}
	}

	/// <summary>
	/// isLastShot means weapons are rewritten only when HP crosses the threshold, not on every
	/// update. For example, with a 0.3 threshold and maxHP 200, HP 60 (0.30) turns the bonus on and
	/// HP 61 turns it off again.
	/// </summary>
	void CheckLastShot(short currentHP, short maxHP)
	{
		float curHPPercent = (float)currentHP/(float)maxHP;

		if(curHPPercent <= lastShotHPCondition && !isLastShot)
		{
			for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
	        {
	        	carProps.gunner.mainGuns[i].rateLastShotDamage = valueIncreaseDamage;
	        }

	        foreach (var item in carProps.gunner.ListGuns)
	        {
        		item.Value.rateLastShotDamage = valueIncreaseDamage;
	        }

	         foreach(var item in carProps.gunner.ListGrenadeItem)
	        {
	        	item.Value.rateLastShotDamage = valueIncreaseDamage;
	        }

			isLastShot = true;
		}
		else if(curHPPercent > lastShotHPCondition && isLastShot)
		{
			for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
	        {
	        	carProps.gunner.mainGuns[i].rateLastShotDamage = 0f;
	        }

	        foreach (var item in carProps.gunner.ListGuns)
	        {
        		item.Value.rateLastShotDamage = 0f;
	        }

	         foreach(var item in carProps.gunner.ListGrenadeItem)
	        {
	        	item.Value.rateLastShotDamage = 0f;
	        }

			isLastShot = false;
		}
	}

	/// <summary>
	/// A single percent value scaled by points; for example, "15" at 1 of 3 points gives 0.05. It
	/// is set on every main gun, held gun and grenade bullet, and on weapons added later. The two
	/// branches differ only in which controller supplies carProps.
	/// </summary>
	private void ApplyOpportunistSkill(string value, int _pointSkill, int maxPoint)
	{
		valueOpportunistDamage = float.Parse(value);
		valueOpportunistDamage = (valueOpportunistDamage * _pointSkill) / maxPoint / 100f;

		//-------- do logic -------------
		if(pOffline != null)
		{
			pOffline.carProps.gunner.OnAddedWeaponItem += AddOpportunistOnNewWeapon;

			for (int i = 0; i < pOffline.carProps.gunner.mainGuns.Count; i++)
	        {
	        	pOffline.carProps.gunner.mainGuns[i].bullet.opportunistDamage = valueOpportunistDamage;
	        }

	        foreach (var item in pOffline.carProps.gunner.ListGuns)
	        {
        		item.Value.bullet.opportunistDamage = valueOpportunistDamage;
	        }

	        foreach(var item in pOffline.carProps.gunner.ListGrenadeItem)
	        {
	        	item.Value.bullet.opportunistDamage = valueOpportunistDamage;
	        }
		}
		else if(pOnline != null)
		{
			pOnline.carProps.gunner.OnAddedWeaponItem += AddOpportunistOnNewWeapon;

			for (int i = 0; i < pOnline.carProps.gunner.mainGuns.Count; i++)
	        {
	        	pOnline.carProps.gunner.mainGuns[i].bullet.opportunistDamage = valueOpportunistDamage;
	        }

	        foreach (var item in pOnline.carProps.gunner.ListGuns)
	        {
        		item.Value.bullet.opportunistDamage = valueOpportunistDamage;
	        }

	        foreach(var item in pOnline.carProps.gunner.ListGrenadeItem)
	        {
	        	item.Value.bullet.opportunistDamage = valueOpportunistDamage;
	        }
		}
	}

	void AddOpportunistOnNewWeapon( BaseGun gun )
	{
		gun.bullet.opportunistDamage = valueOpportunistDamage;
	}

	/// <summary>
	/// value is "increment;cap" as percents. The running rate starts at 0, grows by the increment
	/// each time a missile hits a car, and returns to 0 on a miss. For example, "5;20" at full
	/// points climbs 0.05, 0.10, 0.15, 0.20 and then stays at 0.20.
	/// </summary>
	private void ApplyPiercingSkill(string value, int _pointSkill, int maxPoint)
	{
		string[] vals = value.Split(';');

		if(vals.Length >= 2)
		{
			float.TryParse(vals[0], out valuePiercingDamage);
			float.TryParse(vals[1], out maxPiercingDamage);

			valuePiercingDamage = (valuePiercingDamage * _pointSkill) / maxPoint / 100f;
			maxPiercingDamage = maxPiercingDamage / 100f;

			currentPiercingDamage = 0f;

			//-------- do logic -------------
			if(pOffline != null)
			{
				pOffline.carProps.gunner.RatePiercingDamage = currentPiercingDamage;
				pOffline.carProps.gunner.OnAddedWeaponItem += AddPiercingDamageOnNewWeapon;
				pOffline.carEvent.OnMissileHitCarEvent += IncreasingDamagePiercing;
				pOffline.carEvent.OnMissileMissedEvent += ResetDamagePiercing;
			}
			else if(pOnline != null)
			{
				pOnline.carProps.gunner.RatePiercingDamage = currentPiercingDamage;
				pOnline.carProps.gunner.OnAddedWeaponItem += AddPiercingDamageOnNewWeapon;
				pOnline.carEvent.OnMissileHitCarEvent += IncreasingDamagePiercing;
				pOnline.carEvent.OnMissileMissedEvent += ResetDamagePiercing;
			}
		}
	}

	/// <summary>
	/// Sets the rate on the new gun itself, while increments and resets go through
	/// gunner.RatePiercingDamage.
	/// </summary>
	void AddPiercingDamageOnNewWeapon( BaseGun gun )
	{
		gun.ratePiercingDamage = currentPiercingDamage;
	}

	void IncreasingDamagePiercing()
	{
		currentPiercingDamage = currentPiercingDamage + valuePiercingDamage;

		if(currentPiercingDamage > maxPiercingDamage)
		{
			currentPiercingDamage = maxPiercingDamage;
		}

		// Writes through the carProps captured at construction, while ResetDamagePiercing reads
		// carProps from the controller again.
		carProps.gunner.RatePiercingDamage = currentPiercingDamage;
	}

	void ResetDamagePiercing()
	{
		currentPiercingDamage = 0f;

		if(pOffline != null)
		{
			pOffline.carProps.gunner.RatePiercingDamage = 0f;
		}
		else if(pOnline != null)
		{
			pOnline.carProps.gunner.RatePiercingDamage = 0f;
		}
	}

	/// <summary>
	/// Integer math truncates the HP bonus; for example, "50" at 1 of 3 points adds 16. The offline
	/// maxHP is set directly, the networked one through NetworkmaxHP. The sum is cast to short, so
	/// a total above 32767 wraps.
	/// </summary>
	private void ApplyArmorPlatingSkill(string value, int _pointSkill, int maxPoint)
	{
		int hp = int.Parse(value);
		hp = (hp * _pointSkill) / maxPoint;

		//-------- do logic -------------
		if(pOffline != null)
		{
			pOffline.maxHP = (short)(pOffline.maxHP + (short)hp);
		}
		else if(pOnline != null)
		{
			pOnline.NetworkmaxHP = (short)(pOnline.maxHP + (short)hp);
		}
	}

	/// <summary>
	/// Adds a truncated integer share of the value to moreSupport.
	/// </summary>
	private void ApplyMoreSupportSkill(string value, int _pointSkill, int maxPoint)
	{
		int val = int.Parse(value);
		val = (val * _pointSkill) / maxPoint;

		//-------- do logic -------------
		carProps.moreSupport = (short)(val + carProps.moreSupport);
	}

	/// <summary>
	/// Lowers statusDuration by the scaled percent as a fraction; for example, "20" at full points
	/// subtracts 0.2.
	/// </summary>
	private void ApplySwiftnessSkill(string value, int _pointSkill, int maxPoint)
	{
		float val = float.Parse(value);
		val = (val * _pointSkill) / maxPoint;

		//-------- do logic -------------
		carProps.statusDuration = -val/100f + carProps.statusDuration;
	}

	/// <summary>
	/// value is "hp;interval" and is not scaled by points. Every instance records the HP amount,
	/// but on a networked car only the server starts the regeneration.
	/// </summary>
	private void ApplyAutoRepairSkill(string value, int _pointSkill, int maxPoint)
	{
		string[] vals = value.Split(';');

		if(vals.Length >= 2)
		{
			int hp = 0;
			float time = 0f;

			int.TryParse(vals[0], out hp);
			float.TryParse(vals[1], out time);

			//-------- do logic -------------
			if (pOffline != null)
			{
				pOffline.carProps.autoRegenHP = (short)hp;
				pOffline.AutoRegenHP(time);
			}
			else if (pOnline != null)
			{
				pOnline.carProps.autoRegenHP = (short)hp;

				if (pOnline.isServer)
				{
					pOnline.AutoRegenHP(time);
				}
			}
		}
	}

	/// <summary>
	/// value is "limit;hpPerKill", in that order, and only the per-kill HP is scaled by points.
	/// Networked cars subscribe only on the server.
	/// </summary>
	private void ApplyBountyHunterSkill(string value, int _pointSkill, int maxPoint)
	{
		string[] vals = value.Split(';');

		if(vals.Length >= 2)
		{
			int.TryParse(vals[0], out maxValueBountyHunter);
			int.TryParse(vals[1], out valueBountyHunter);

			valueBountyHunter = (valueBountyHunter * _pointSkill) / maxPoint;
			currentValueBountyHunter = 0;

			//-------- do logic -------------
			if(pOffline != null)
			{
				pOffline.carEvent.OnKillEvent += ActiveBountyHunter;
			}
			else if(pOnline != null)
			{
				if(pOnline.isServer)
				{
					pOnline.carEvent.OnKillEvent += ActiveBountyHunter;
				}
			}
		}
	}

	/// <summary>
	/// The counter grows before the limit check, so a kill that would pass the limit adds nothing.
	/// For example, with limit 100 and 30 per kill, three kills add 90 HP. The fourth makes 120 and
	/// is skipped, as is every later one. Offline, the HP bar is refreshed here as well.
	/// </summary>
	void ActiveBountyHunter(int countKill)
	{
		currentValueBountyHunter = currentValueBountyHunter + valueBountyHunter;
		if(currentValueBountyHunter > maxValueBountyHunter)
		{
			return;
		}

		if(pOffline != null)
		{
			pOffline.maxHP = (short)(valueBountyHunter + pOffline.maxHP);
			pOffline.playerMeInfoUI.SetHP(pOffline.CurrentHP, pOffline.maxHP);
		}
		else if(pOnline != null)
		{
			pOnline.NetworkmaxHP = (short)(pOnline.maxHP + (short)valueBountyHunter);
		}
	}

	/// <summary>
	/// Only networked cars get the respawn time reduction. The scaled value is cast to byte, so it
	/// has to fit in 0 to 255.
	/// </summary>
	private void ApplyRushHourSkill(string value, int _pointSkill, int maxPoint)
	{
		int val = int.Parse(value);
		val = (val * _pointSkill) / maxPoint;

		//-------- do logic -------------
		if(pOnline != null)
		{
			pOnline.carProps.decreaseRespawnTime = (byte)val;
		}
	}

	/// <summary>
	/// Widens the radar collider in x and z by the scaled percent and leaves y alone; for example,
	/// "20" at full points turns a scale of 10 into 12. Each call multiplies the current scale
	/// again.
	/// </summary>
	private void ApplySentinelSkill(string value, int _pointSkill, int maxPoint)
	{
		int val = int.Parse(value);
		val = (val * _pointSkill) / maxPoint;

		Vector3 scale = carProps.radarCol.transform.localScale;
		scale.z = scale.z + (scale.z * val / 100f);
		scale.x = scale.x + (scale.x * val / 100f);

		carProps.radarCol.transform.localScale = scale;
	}

	/// <summary>
	/// Shortens each support skill's cooldown by the scaled percent; for example, a 10 s cooldown
	/// with 30% becomes 7 s. A reduction of 100% or more would leave zero or less, which is
	/// replaced by 1 s.
	/// </summary>
	private void ApplyColdBloodedSkill(string value, int _pointSkill, int maxPoint)
	{
		float val = float.Parse(value);
		val = (val * _pointSkill) / maxPoint;

		for (int i = 0; i < carProps.skillManager.supportSkills.Count; i++)
		{
			BaseSkill skill = carProps.skillManager.supportSkills[i];
			float timeCd = skill.timeCooldown;
			timeCd = timeCd * (1f - val/100f);

			if(timeCd <= 0f)
			{
				timeCd = 1f;
			}

			skill.timeCooldown = timeCd;

			// A running cooldown longer than the new limit is cut down to it.
			if(skill.m_currentTimeCooldown > skill.timeCooldown)
			{
				skill.m_currentTimeCooldown = skill.timeCooldown;
			}
		}
	}

	/// <summary>
	/// Lengthens each support skill's duration by the scaled percent; for example, 8 s with 25%
	/// becomes 10 s.
	/// </summary>
	private void ApplySurgeSkill(string value, int _pointSkill, int maxPoint)
	{
		float val = float.Parse(value);
		val = (val * _pointSkill) / maxPoint;

		for (int i = 0; i < carProps.skillManager.supportSkills.Count; i++)
		{
			BaseSkill skill = carProps.skillManager.supportSkills[i];
			float timeDuration = skill.duration;
			timeDuration += timeDuration * val/100f;

			skill.duration = timeDuration;
		}
	}

	/// <summary>
	/// Adds the scaled percent, as a fraction, to both the stack and use cooldown extras of the
	/// special skill. It then clamps each running timer to its new limit from TimeStackCoolDown or
	/// TimeUseCoolDown.
	/// </summary>
	private void ApplyHasteSkill(string value, int _pointSkill, int maxPoint)
	{
		float val = float.Parse(value);
		val = (val * _pointSkill) / maxPoint;

		BaseSpecialSkill specialSkill = carProps.gunner.specialSkill;
		specialSkill.extraTimeStackCooldown += val/100f;

		if(specialSkill.currentTimeStackCoolDown > specialSkill.TimeStackCoolDown)
		{
			specialSkill.currentTimeStackCoolDown = specialSkill.TimeStackCoolDown;
		}

		specialSkill.extraTimeUseCooldown += val/100f;

		if(specialSkill.currentTimeUseCoolDown > specialSkill.TimeUseCoolDown)
		{
			specialSkill.currentTimeUseCoolDown = specialSkill.TimeUseCoolDown;
		}
	}
}
