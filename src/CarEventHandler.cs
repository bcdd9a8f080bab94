using UnityEngine;

public class CarEventHandler : MonoBehaviour
{
	BaseController controller;
	PlayerControllerNetwork pNet;
    CarProperties carProps;
    Transform trans;

    public delegate void OnCarDamageDelegate (BaseProjectile bullet, bool isAOEDamage);
	public event OnCarDamageDelegate OnCarDamageEvent;

	public delegate void OnShieldDamageDelegate(BaseProjectile bullet);
	public event OnShieldDamageDelegate OnShieldDamageEvent;

    public delegate void OnHitByElementalDelegate(BaseElemental elemental);
    public event OnHitByElementalDelegate OnHitByElementalEvent;

    public delegate void OnMissileHitCarDelegate();
    public event OnMissileHitCarDelegate OnMissileHitCarEvent;

    public delegate void OnMissileMissedDelegate();
    public event OnMissileMissedDelegate OnMissileMissedEvent;

    public delegate void OnTakeDamageAOEDelegate(BaseProjectile damage);
    public event OnTakeDamageAOEDelegate OnTakeDamageAOEEvent;

	public delegate void TakeForceDamageDelegate(short damage, float powerImpact, float radiusImpact, float upwardsModifier, uint ownerId);
	public event TakeForceDamageDelegate OnTakeForceDamageEvent;

	//Defensive skill
	public delegate void OnTakeDamageFrostDelegate(short damage);
	public event OnTakeDamageFrostDelegate OnTakeDamageFrostEvent;
    
	public delegate void OnEndFrostDelegate(float timeImmune);
	public event OnEndFrostDelegate OnEndFrostEvent;

	public delegate void OnGetItemDelegate(BaseItem item);
	public event OnGetItemDelegate OnGetItemEvent;

	public delegate void OnDieDelegate();
	public event OnDieDelegate OnDieEvent;

	public delegate void OnKillDelegate(int countKill);
	public event OnKillDelegate OnKillEvent;

	public delegate void OnUpdateHPDelegate(short currentHP, short maxHP);
	public event OnUpdateHPDelegate OnUpdateHPEvent;

	void Awake ()
    {
        trans = transform;
        if (GetComponent<PlayerController>() != null) controller = GetComponent<PlayerController>();
        else if (GetComponent<AIController>() != null) controller = GetComponent<AIController>();
        else if (GetComponent<PlayerControllerNetwork>() != null) pNet = GetComponent<PlayerControllerNetwork>();
        
        carProps = GetComponent<CarProperties> ();
    }
	
	void Update ()
    {
		if (controller)
        {
            if (controller.GetCurrentHP <= 0 && !controller.carProps.IsDie)
            {
                OnDieEvent ();
                controller.carProps.IsDie = true;
            }

#if UNITY_EDITOR
			//Tesssst
			if (Input.GetKeyDown (KeyCode.C) && CompareTag ("Player") && !controller.carProps.IsDie)
            {
				OnDieEvent ();
				controller.carProps.IsDie = true;
			}
#endif
		}
	}

	void OnTriggerEnter (Collider col)
    {
		if (col.transform.CompareTag ("Item") && OnGetItemEvent != null)
        {
            OnGetItemEvent(col.transform.GetComponent<BaseItem>());
        }
	}

	void OnCollisionEnter (Collision col)
    {
        if (col.transform.CompareTag("Bullet"))
        {
                BaseProjectile bullet = col.transform.GetComponent<BaseProjectile>();

            if (controller && !controller.carProps.IsDie)
            {
                if (bullet.OwnerId == controller.id) return;

                //Check-angle sneak-damage
                Vector3 hitDirection = trans.InverseTransformDirection(trans.position - bullet._StartPos);
                float angle = Vector3.Angle(Vector3.forward, hitDirection) * Mathf.Sign(hitDirection.x);
                int type = 3; //Direction
                if (angle > 45 && angle < 135) //front
                {
                    type = 0;
                }
                else if (angle > 135 || angle < -135) //back
                {
                    type = 1;
                }
                else if (angle > -135 && angle < -45) //left
                {
                    type = 2;
                }

                //Passive skill: OnTakeDamage
                controller.carProps.skillManager.ActivePassiveSkill(SkillCondition.OnTakeDamage, bullet);
                
                if (controller.id != bullet.OwnerId)
                {
                    bullet.isSneakDamage = (type != 3) ? false : true;

                    PreCheckProjectile(bullet);

                    if (controller.carProps.shield.activeSelf)
                        OnShieldDamageEvent(bullet);
                    else
                        OnCarDamageEvent (bullet, false);

                    if (bullet.OwnerId == SpawnManager.Instance.player.id && bullet.isMissileType() && SpawnManager.Instance.player.carEvent.OnMissileHitCarEvent != null)
                        SpawnManager.Instance.player.carEvent.OnMissileHitCarEvent();

                    //Bot detect player if it was damaged!
                    if (GetComponent<AIController>() != null && bullet.OwnerId == 0)
                        GetComponent<CarAI>().DetectedTarget(SpawnManager.Instance.player.transform, true);
                }

                //Set effect direction
                if (gameObject.CompareTag("Player"))
                {
                    if (bullet.explosiveDamage > 0)
                        ((PlayerController)controller).playerMeInfoUI.SetDamageDirection(type, true);
                    else
                        ((PlayerController)controller).playerMeInfoUI.SetDamageDirection(type, false);
                }

                //Projectile effect
                if (bullet.statusEffect != null)
                {
                    for (int i = 0; i < bullet.statusEffect.Count; i ++)
                        controller.carProps.statusEffectManager.AddEffect(bullet.statusEffect[i], gameObject);
                }
            }
            else if (pNet != null && !pNet.carProps.IsDie)//Move network player-car
            {
                if (bullet.OwnerId == pNet.unetId) return; //its car of local-player

                if (bullet.OwnerId == 0)
                    Debug.LogError ("Error OwnerId = 0 -> " + bullet.name);
                                
                if (pNet.isLocalPlayer)
                {
                    //Check-angle sneak-damage
                    Vector3 hitDirection = trans.InverseTransformDirection(trans.position - bullet._StartPos);
                    float angle = Vector3.Angle(Vector3.forward, hitDirection) * Mathf.Sign(hitDirection.x);
                    int type = 3; //Direction

                    if (angle > 45 && angle < 135) //front
                    {
                        type = 0;
                    }
                    else if (angle > 135 || angle < -135) //back
                    {
                        type = 1;
                    }
                    else if (angle > -135 && angle < -45) //left
                    {
                        type = 2;
                    }

                    if (bullet.explosiveDamage > 0)
                        pNet.playerMeInfoUI.SetDamageDirection(type, true);
                    else
                        pNet.playerMeInfoUI.SetDamageDirection(type, false);


                    if (bullet.OwnerId != pNet.unetId)
                        bullet.isSneakDamage = (type != 3) ? false : true;
                }

                if (bullet.OwnerId != pNet.unetId)
                {
                    PreCheckProjectile(bullet);

                    if (pNet.guard > 0)
                    {
                        if (OnShieldDamageEvent != null)
                            OnShieldDamageEvent(bullet);
                    }
                    else
                    {
                        if (OnCarDamageEvent != null)
                            OnCarDamageEvent(bullet, false);
                    }
                }

                //Passive skill: OnTakeDamage
                pNet.carProps.skillManager.ActivePassiveSkill(SkillCondition.OnTakeDamage, bullet);

                //Projectile effect
                if (bullet.statusEffect != null && !bullet.isAllyProjectile())
                {
                    for (int i = 0; i < bullet.statusEffect.Count; i ++)
                        pNet.carProps.statusEffectManager.AddEffect(bullet.statusEffect[i], gameObject);
                }
            }
        }
    }

    private void PreCheckProjectile(BaseProjectile projectile)
    {
        //Check defend-skill reduce explosive-damage
        if (projectile is MachineProjectile)
            projectile.kineticDamage = (short)((float)projectile.kineticDamage * (1 - carProps.machineDmgReduction));
        else if (projectile is RocketProjectile)
            projectile.explosiveDamage = (short)((float)projectile.explosiveDamage * (1 - carProps.powerDmgReduction));
    }

    public void OnHitByElemental(BaseElemental elemental)
    {
        if (OnHitByElementalEvent != null)
            OnHitByElementalEvent(elemental);
    }

    public void OnTakeDamageAOE (BaseProjectile projectile)
    {
        if (OnTakeDamageAOEEvent != null)
            OnTakeDamageAOEEvent (projectile);

        GetComponent<CarProperties> ().skillManager.ActivePassiveSkill (SkillCondition.OnTakeDamage, projectile);
    }

	public void OnTakeForceDamage(short damage, float powerImpact, float radiusImpact, float upwardsModifier, uint ownerId)
	{
		if (OnTakeForceDamageEvent != null)
			OnTakeForceDamageEvent(damage, powerImpact, radiusImpact, upwardsModifier, ownerId);

		ForceData data = new ForceData();
		data.ownerId = ownerId;
		data.powerImpact = powerImpact;
		data.radiusImpact = radiusImpact;
		data.upwardsModifier = upwardsModifier;

		GetComponent<CarProperties>().skillManager.ActivePassiveSkill(SkillCondition.OnTakeDamage, data);
	}

	// Raise event missile missed
	public void InvokeMissileMissed ()
    {
        if (OnMissileMissedEvent != null)
            OnMissileMissedEvent ();
    }

    //Invoke dieEvent
	public void InvokeDieEvent ()
    {
        if (OnDieEvent != null)
            OnDieEvent ();
    }

	public void InvokeKillEvent(int countKill)
	{
		if (OnKillEvent != null)
			OnKillEvent(countKill);
	}

	public void InvokeUpdateHPEvent(short currentHP, short maxHP)
	{
		if (OnUpdateHPEvent != null)
			OnUpdateHPEvent(currentHP, maxHP);
	}

	public void InvokeDamageFrost(short _damage)
	{
		if (OnTakeDamageFrostEvent != null)
			OnTakeDamageFrostEvent(_damage);
	}

	public void InvokeEndFrost(float timeImmune)
	{
		if (OnEndFrostEvent != null)
			OnEndFrostEvent(timeImmune);
	}
}
