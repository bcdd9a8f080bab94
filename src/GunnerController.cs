/*
 * Manages every weapon a character carries: fixed main guns, an optional special skill, and
 * picked-up guns and grenades kept in two dictionaries keyed by prefab name. Update ticks all of
 * them each frame and, for the local player, pushes their cooldowns to MainUI. Guns map to UI
 * slots from 0 and grenades to slots from 2. AddGunByItemName either refills an owned item or
 * builds a new weapon and its projectile from config, replaces an emptied slot, refreshes the slot
 * icon and raises OnAddedWeaponItem. Damage buffs are written straight onto every owned bullet and
 * the skill.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System.Linq;

public class GunnerController : MonoBehaviour
{
	/// <summary>
	/// Cached in Awake; the parent decides which controller supplies the slot UI lists and whether
	/// the "Player" tag enables UI updates.
	/// </summary>
	private Transform trans;
	private Transform transParent;
	/// <summary>
	/// At most one of playerController and playerNet is set. Awake checks PlayerController first.
	/// </summary>
	private PlayerController playerController;
	private PlayerControllerNetwork playerNet;
	public List<BaseGun> mainGuns;
	public BaseSpecialSkill specialSkill;
	[HideInInspector]
	public bool lockedMainGun;
	/// <summary>
	/// Picked-up guns and grenades, keyed by gunPrefab. Their slot numbers come from enumeration
	/// position through ElementAt and foreach counters, not from any stored field.
	/// </summary>
	private Dictionary<string,BaseGun> listGuns = new Dictionary<string,BaseGun> ();
	private Dictionary<string,BaseGun> listGrenadeItem = new Dictionary<string,BaseGun> ();

	public delegate void OnAddedWeaponItemEvent(BaseGun gun);
	private OnAddedWeaponItemEvent onAddedWeaponItem;
	public event OnAddedWeaponItemEvent OnAddedWeaponItem { add { onAddedWeaponItem += value; } remove { onAddedWeaponItem -= value; } }

	public Dictionary<string,BaseGun> ListGuns {
		get {
			return listGuns;
		}
	}

	public Dictionary<string,BaseGun> ListGrenadeItem {
		get {
			return listGrenadeItem;
		}
	}

	private float ratePiercingDamage;

	/// <summary>
	/// The setter copies the value to the guns in listGuns at the time of the call. Guns added
	/// later are not updated here, and main guns and grenades are never touched.
	/// </summary>
	public float RatePiercingDamage {
		get {
			return ratePiercingDamage;
		}
		set{
			ratePiercingDamage = value;
			foreach (var itemGun in listGuns) {
				itemGun.Value.ratePiercingDamage = ratePiercingDamage;
			}
		}
	}

	public float extraMachineDamage {
		get;
		set;
	}

	public float extraHomingDamage {
		get;
		set;
	}

	public float extraGrenadeDamage {
		get;
		set;
	}

	public float extraPowerMissileSpeed {
		get;
		set;
	}

	void Awake ()
	{
		trans = transform;
		transParent = trans.parent;
		// Parent-provided controllers are looked up once; later methods only test which reference
		// is non-null.
		if (transParent.GetComponent<PlayerController> () != null) {
			playerController = transParent.GetComponent<PlayerController> ();
		} else if (transParent.GetComponent<PlayerControllerNetwork> () != null) {
			playerNet = transParent.GetComponent<PlayerControllerNetwork> ();
		}
	}

	void Update ()
	{
		// Order each frame: main guns, special skill, picked-up guns, grenades, then the cooldown
		// UI, so the UI reads cooldowns after this frame's OnUpdate.
		if (mainGuns.Count > 0) {
			for (int i = 0; i < mainGuns.Count; i++) {
				mainGuns [i].OnUpdate ();
			}
		}

		if (specialSkill != null) {
			specialSkill.OnUpdate ();
		}

		if (listGuns != null) {
			foreach (var itemGun in listGuns) {
				itemGun.Value.OnUpdate ();
			}
		}

		if (listGrenadeItem != null) {
			foreach (var itemGun in listGrenadeItem) {
				itemGun.Value.OnUpdate ();
			}
		}

		// Cooldown UI runs only when the parent is tagged "Player". With two guns and one grenade
		// it fills MainUI slots 0, 1 and 2.
		if (transParent != null && transParent.CompareTag("Player")) {
			if (listGuns != null) {
				int index = 0;
				foreach (var itemGun in listGuns) {

					ManualSingletonMono<MainUI>.Instance.MakeCooldownItem (index, itemGun.Value.GetGunCoolDown);
					index++;
				}
			}

			if (listGrenadeItem != null) {
				int index = 0;
				foreach (var itemGun in listGrenadeItem) {
					// The +2 offset matches the value AddGunByItemName returns for grenades, so UI
					// slot numbers agree across both methods.
					ManualSingletonMono<MainUI>.Instance.MakeCooldownItem (index + 2, itemGun.Value.GetGunCoolDown);
					index++;
				}
			}
		}
	}

	public void FireMainGun (Transform _target , List<Collider> listIgnoreCols = null)
	{
		// lockedMainGun blocks all main guns together. CancelFireMainGun ignores the lock.
		if (lockedMainGun) {
			return;
		}
		for (int i = 0; i < mainGuns.Count; i++) {
			// Each gun decides its own readiness through isCanFire and fires from its own
			// transform, so several main guns can fire in the same call.
			if (mainGuns [i] != null && mainGuns [i].isCanFire ()) {
				mainGuns [i].Fire (mainGuns [i].transform.position , mainGuns [i].transform.rotation , _target , listIgnoreCols);
			}
		}
	}

	public void CancelFireMainGun ()
	{
		for (int i = 0; i < mainGuns.Count; i++) {
			if (mainGuns [i] != null) {
				mainGuns [i].CancelFire ();
			}
		}
	}

	/// <summary>
	/// This overload aims with the given rotation and target and does not call isCanUse, so any
	/// readiness check is left to OnUse.
	/// </summary>
	public bool UseSpecialSkill (Transform _target, Quaternion _rotation , List<Collider> listIgnoreCols = null , bool isCriticalDamage = false)
	{
		if (specialSkill != null && specialSkill.OnUse (specialSkill.transform.position, _rotation, _target , listIgnoreCols , isCriticalDamage) == true) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// This overload checks isCanUse first, then fires along the skill's own rotation with no
	/// target.
	/// </summary>
	public bool UseSpecialSkill (List<Collider> listIgnoreCols = null , bool isCriticalDamage = false)
	{
		if (specialSkill != null && specialSkill.isCanUse() && specialSkill.OnUse (specialSkill.transform.position, specialSkill.transform.rotation, null , listIgnoreCols , isCriticalDamage) == true) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Ammo is refilled before insertion. Dictionary.Add throws if a gun with the same gunPrefab
	/// key is already present.
	/// </summary>
	public void AddGun (BaseGun gun , ushort amount)
	{
		gun.RefillAmmo (amount);
		listGuns.Add (gun.gunPrefab , gun);
	}

	public void AddGrenade (BaseGun gun , ushort amount)
	{
		gun.RefillAmmo (amount);
		listGrenadeItem.Add (gun.gunPrefab , gun);
	}
		
	/// <summary>
	/// Returns the UI slot affected (weapons 0 and up, grenades offset by 2) or -1 on failure. An
	/// owned item is only refilled, and the event fires only for newly built weapons.
	/// </summary>
	public int AddGunByItemName (string itemName, uint _ownerId , ushort amount)
	{
		int index = -1;
		bool isGrenade = false;
		// The item name is looked up as a dictionary key, so this refill branch fires only when
		// the name equals an owned gun's gunPrefab.
		if (listGuns.ContainsKey (itemName)) {
			BaseGun gunByKey = null;
			int i = 0;
			// Walks the dictionary to turn the key into its enumeration position, which is the
			// slot index returned.
			foreach (var item in listGuns) {
				if (item.Key == itemName) {
					index = i;
					gunByKey = item.Value;
					break;
				}
				i++;
			}
			if (gunByKey != null) {
				gunByKey.RefillAmmo (amount);
			}
		} else if(listGrenadeItem.ContainsKey (itemName)) {
			BaseGun gunByKey = null;
			int i = 0;
			foreach (var item in listGrenadeItem) {
				if (item.Key == itemName) {
					index = i;
					gunByKey = item.Value;
					break;
				}
				i++;
			}
			if (gunByKey != null) {
				gunByKey.RefillAmmo (amount);
				isGrenade = true;
			}
		} else {
			// Two build paths: local gunProps when loaded, otherwise SGConfigManager.configGun,
			// which loads prefabs through LoadGameObjectFromAsset.
			if (SGConfigManager.Instance.gunProps != null) {
				GunProperties gunProp = new GunProperties ();
				// The loop does not break, so when several entries share the name the last one
				// wins.
				for (int i = 0; i < SGConfigManager.Instance.gunProps.Length; i++) {
					if (SGConfigManager.Instance.gunProps [i].name == itemName) {
						gunProp = SGConfigManager.Instance.gunProps [i];
					}
				}
				if (gunProp.name == string.Empty) {
					Debug.LogError ("Can't get GunProperties with item name = " + itemName);
					return -1;
				}

				// The slot is reserved before any prefab is loaded, so a full inventory returns -1
				// without instantiating anything.
				isGrenade = gunProp.isGrenadeType;
				if (isGrenade) {
					index = CheckGrenadeSlotEmpty (); 
					if (index == -1) {
						return -1; // full slot grenade
					}
				} else {
					index = CheckWeaponsSlotEmpty (); 
					if (index == -1) {
						return -1; // full slot weapon
					}
				}

				GameObject weaponPre = SGGameObjectUtils.LoadGameObject (trans, "Prefabs/WeaponItem/" + gunProp.gunPrefab);
				if (weaponPre != null) {
					BaseGun weapon = weaponPre.GetComponent<BaseGun> ();
					weapon.OwnerId = _ownerId;
					weapon.gunner = this;
					weapon.rootOwnerObj = trans.root.gameObject;
					weapon.maxAmmo = gunProp.maxAmmo;
					weapon.SetTimeCoolDownBullet (gunProp.timeBulletCooldown);
					weapon.SetTimeCoolDownMuzzle (gunProp.timeMuzzleCooldown);

					GameObject bulletPre = SGGameObjectUtils.LoadGameObject (trans, "Prefabs/Projectiles/" + gunProp.bulletPrefab);
					if (bulletPre != null) {
						weapon.bullet = bulletPre.GetComponent<BaseProjectile> ();
						weapon.bullet.OwnerId = _ownerId;
						weapon.bullet.speed = gunProp.speed;
						weapon.bullet.kineticDamage = gunProp.kineticDamage;
						weapon.bullet.explosiveDamage = gunProp.explosiveDamage;
						weapon.bullet.powerImpact = (ushort)gunProp.powerImpact;
						weapon.bullet.radiusImpact = gunProp.radiusImpact;
						weapon.bullet.upwardsModifier = gunProp.upwardsModifier;
						weapon.bullet.IsFollowTarget = gunProp.followTarget;

						// Each status effect is replaced by an Object.Instantiate copy so this
						// weapon's ownerID is written on its own instance.
						for (int i = 0; i < weapon.bullet.statusEffect.Count; i++) {
							weapon.bullet.statusEffect [i] = Object.Instantiate (weapon.bullet.statusEffect [i]);
							weapon.bullet.statusEffect [i].ownerID = weapon.bullet.OwnerId;
						}

						// The loaded projectile is kept inactive and attached to the weapon as its
						// bullet.
						weapon.bullet.gameObject.SetActive (false);
					}
					// InitGun runs after the bullet is assigned, so it sees the configured
					// projectile.
					weapon.InitGun ();
					if (isGrenade) {
						// When the chosen index names an existing entry, that emptied grenade, its
						// bullet object and its dictionary entry are removed before the new one is
						// added. A zero index on an empty list skips this.
						if (index < listGrenadeItem.Count) {
							var grenadeItem = listGrenadeItem.ElementAt (index);
							if (grenadeItem.Value != null) {
								Destroy (listGrenadeItem.ElementAt (index).Value.bullet.gameObject);
								Destroy (listGrenadeItem.ElementAt (index).Value.gameObject);
								listGrenadeItem.Remove (listGrenadeItem.ElementAt (index).Value.gunPrefab);
							}
						}
						// Ammo is zeroed so that RefillAmmo in AddGrenade starts from nothing and
						// the slot text shows exactly the granted amount's effect.
						weapon.CurrentAmmo = 0;
						AddGrenade (weapon, amount);

						if (transParent != null && transParent.CompareTag("Player")) {
							// Holds whichever slot list the parent controller exposes. It stays a
							// new empty list when neither controller is set, so the index check
							// skips the UI.
							List<Image> listGrenadeSlotUI = new List<Image>();
							if (playerController != null) {
								listGrenadeSlotUI = playerController.listSlotGrenadeUI;
							}else if(playerNet != null){
								listGrenadeSlotUI = playerNet.listSlotGrenadeUI;
							}
							if (listGrenadeSlotUI != null && (index < listGrenadeSlotUI.Count)) {
								// Shows the icon at native size and resets the colour to opaque
								// white, then writes the current ammo into the child named
								// "amount_Extra".
								listGrenadeSlotUI [index].sprite = SpriteRepository.GetWeaponItemSprite (gunProp.iconName);
								listGrenadeSlotUI [index].SetNativeSize ();
								listGrenadeSlotUI [index].color = new Color (1, 1, 1, 1);
								if ((index < listGrenadeSlotUI.Count) && (index < listGrenadeItem.Count)) {
									listGrenadeSlotUI [index].transform.FindChild ("amount_Extra").GetComponent<TextMeshProUGUI> ().text = (listGrenadeItem.ElementAt (index).Value.CurrentAmmo).ToString ();
								}
							}
						}

					} else {
						if (index < listGuns.Count) {
							var gunItem = listGuns.ElementAt (index);
							if (gunItem.Value != null) {
								Destroy (listGuns.ElementAt (index).Value.bullet.gameObject);
								Destroy (listGuns.ElementAt (index).Value.gameObject);
								listGuns.Remove (listGuns.ElementAt (index).Value.gunPrefab);
							}
						}
						// Same zero-then-refill order as the grenade branch, applied to the weapon
						// dictionary.
						weapon.CurrentAmmo = 0;
						AddGun (weapon, amount);

						if (transParent != null && transParent.CompareTag("Player")) {
							List<Image> listWeaponSlotUI = new List<Image>();
							if (playerController != null) {
								listWeaponSlotUI = playerController.listSlotItemUI;
							}else if(playerNet != null){
								listWeaponSlotUI = playerNet.listSlotItemUI;
							}
							if (listWeaponSlotUI != null && (index < listWeaponSlotUI.Count)) {
								listWeaponSlotUI [index].sprite = SpriteRepository.GetWeaponItemSprite (gunProp.iconName);
								listWeaponSlotUI [index].SetNativeSize ();	
								listWeaponSlotUI [index].color = new Color (1, 1, 1, 1);
								if ((index < listWeaponSlotUI.Count) && (index < listGuns.Count)) {
									listWeaponSlotUI [index].transform.FindChild ("amount_Extra").GetComponent<TextMeshProUGUI> ().text = (listGuns.ElementAt (index).Value.CurrentAmmo).ToString ();
								}
							}
						}
					}
					if (onAddedWeaponItem != null) {
						onAddedWeaponItem (weapon);
					}
				} else {
					Debug.LogError ("Can't find weapon with name = " + itemName);
					return -1;
				}
			} else {
				// Fallback when gunProps is null. The numeric fields are cast to the bullet's
				// types, and followTarget is a string parsed with bool.Parse, which throws on text
				// other than true or false.
				var configGun = SGConfigManager.configGun.GetGunByName (itemName);
				if (configGun != null) {
					isGrenade = configGun.isGrenadeType;
					if (isGrenade) {
						index = CheckGrenadeSlotEmpty (); 
						if (index == -1) {
							return -1; // full slot grenade
						}
					} else {
						index = CheckWeaponsSlotEmpty (); 
						if (index == -1) {
							return -1; // full slot weapon
						}
					}

					GameObject weaponPre = SGGameObjectUtils.LoadGameObjectFromAsset (trans, "Prefabs/WeaponItem/" + configGun.gunPrefab);
					if (weaponPre != null) {
						BaseGun weapon = weaponPre.GetComponent<BaseGun> ();
						weapon.OwnerId = _ownerId;
						weapon.gunner = this;
						weapon.maxAmmo = (ushort)configGun.maxAmmo;
						weapon.SetTimeCoolDownBullet (configGun.timeBulletCooldown);
						weapon.SetTimeCoolDownMuzzle (configGun.timeMuzzleCooldown);

						GameObject bulletPre = SGGameObjectUtils.LoadGameObjectFromAsset (trans, "Prefabs/Projectiles/" + configGun.bulletPrefab);
						if (bulletPre != null) {
							weapon.bullet = bulletPre.GetComponent<BaseProjectile> ();
							weapon.bullet.OwnerId = _ownerId;
							weapon.bullet.speed = configGun.speed;
							weapon.bullet.kineticDamage = (short)configGun.kineticDamage;
							weapon.bullet.explosiveDamage = (short)configGun.explosiveDamage;
							weapon.bullet.powerImpact = (ushort)configGun.powerImpact;
							weapon.bullet.radiusImpact = configGun.radiusImpact;
							weapon.bullet.upwardsModifier = configGun.upwardsModifier;
							weapon.bullet.IsFollowTarget = bool.Parse (configGun.followTarget);

							for (int i = 0; i < weapon.bullet.statusEffect.Count; i++) {
								weapon.bullet.statusEffect [i] = Object.Instantiate (weapon.bullet.statusEffect [i]);
								weapon.bullet.statusEffect [i].ownerID = weapon.bullet.OwnerId;
							}
							weapon.bullet.gameObject.SetActive (false);
						}
						weapon.InitGun ();
						if (isGrenade) {
							if (index < listGrenadeItem.Count) {
								var grenadeItem = listGrenadeItem.ElementAt (index);
								if (grenadeItem.Value != null) {
									Destroy (listGrenadeItem.ElementAt (index).Value.bullet.gameObject);
									Destroy (listGrenadeItem.ElementAt (index).Value.gameObject);
									listGrenadeItem.Remove (listGrenadeItem.ElementAt (index).Value.gunPrefab);
								}
							}
							weapon.CurrentAmmo = 0;
							AddGrenade (weapon, amount);

							if (transParent != null && transParent.CompareTag("Player")) {
								List<Image> listGrenadeSlotUI = new List<Image>();
								if (playerController != null) {
									listGrenadeSlotUI = playerController.listSlotGrenadeUI;
								}else if(playerNet != null){
									listGrenadeSlotUI = playerNet.listSlotGrenadeUI;
								}
								if (listGrenadeSlotUI != null && (index < listGrenadeSlotUI.Count)) {
									listGrenadeSlotUI [index].sprite = SpriteRepository.GetWeaponItemSprite (configGun.iconName);
									listGrenadeSlotUI [index].SetNativeSize ();
									listGrenadeSlotUI [index].color = new Color (1, 1, 1, 1);
									if ((index < listGrenadeSlotUI.Count) && (index < listGrenadeItem.Count)) {
										listGrenadeSlotUI [index].transform.FindChild ("amount_Extra").GetComponent<TextMeshProUGUI> ().text = (listGrenadeItem.ElementAt (index).Value.CurrentAmmo).ToString ();
									}
								}
							}
						} else {
							if (index < listGuns.Count) {
								var gunItem = listGuns.ElementAt (index);
								if (gunItem.Value != null) {
									Destroy (listGuns.ElementAt (index).Value.bullet.gameObject);
									Destroy (listGuns.ElementAt (index).Value.gameObject);
									listGuns.Remove (listGuns.ElementAt (index).Value.gunPrefab);
								}
							}
							weapon.CurrentAmmo = 0;
							AddGun (weapon, amount);

							if (transParent != null && transParent.CompareTag("Player")) {
								List<Image> listWeaponSlotUI = new List<Image>();
								if (playerController != null) {
									listWeaponSlotUI = playerController.listSlotItemUI;
								}else if(playerNet != null){
									listWeaponSlotUI = playerNet.listSlotItemUI;
								}
								if (listWeaponSlotUI != null && (index < listWeaponSlotUI.Count)) {
									listWeaponSlotUI [index].sprite = SpriteRepository.GetWeaponItemSprite (configGun.iconName);
									listWeaponSlotUI [index].SetNativeSize ();	
									listWeaponSlotUI [index].color = new Color (1, 1, 1, 1);
									if ((index < listWeaponSlotUI.Count) && (index < listGuns.Count)) {
										listWeaponSlotUI [index].transform.FindChild ("amount_Extra").GetComponent<TextMeshProUGUI> ().text = (listGuns.ElementAt (index).Value.CurrentAmmo).ToString ();
									}
								}
							}
						}
						if (onAddedWeaponItem != null) {
							onAddedWeaponItem (weapon);
						}
					} else {
						Debug.LogError ("Can't find weapon with name = " + itemName);
						return -1;
					}
				} else {
					// Logs only. index is still -1 and isGrenade false, so the method returns -1.
					Debug.LogError ("Can't find config gun with name = " + itemName);
				}

			}
		}

		// Grenade slot indexes are shifted by 2. For example, grenade slot 1 is returned as 3,
		// matching the cooldown UI numbering in Update.
		if (isGrenade) {
			index += 2;
		}
		return index; // success
	}

	/// <summary>
	/// With zero guns it returns 0 and with one gun it returns 1. With two or more it returns the
	/// first gun whose CurrentAmmo is at or below zero, else -1. A gun with ammo left is never
	/// displaced.
	/// </summary>
	private int CheckWeaponsSlotEmpty ()
	{
		if (listGuns.Count == 0) {
			return 0;
		}
		if (listGuns.Count == 1) {
			return 1;
		}
		int index = 0;
		foreach (var item in listGuns) {
			if (item.Value.CurrentAmmo <= 0) {
				return index;
			}
			index++;
		}
		return -1;
	}

	/// <summary>
	/// Unlike weapons there is no count shortcut. With one grenade that still has ammo the loop
	/// finds nothing and returns -1, so a new grenade type needs an emptied slot.
	/// </summary>
	private int CheckGrenadeSlotEmpty ()
	{
		if (listGrenadeItem.Count == 0) {
			return 0;
		}
		int index = 0;
		foreach (var item in listGrenadeItem) {
			if (item.Value.CurrentAmmo <= 0) {
				return index;
			}
			index++;
		}
		return -1;
	}

	/// <summary>
	/// Mirrors AddGunByItemName's acceptance test without side effects. An owned item always
	/// passes, since it would only be refilled.
	/// </summary>
	public bool PreCheckGetItem (string itemName)
	{
		if (listGuns.ContainsKey (itemName)) {
			foreach (var item in listGuns) {
				if (item.Key == itemName) {
					return true;
				}
			}
		} else if (listGrenadeItem.ContainsKey (itemName)) {
			foreach (var item in listGrenadeItem) {
				if (item.Key == itemName) {
					return true;
				}
			}
		} else {
			// This check reads only configGun, not gunProps. An unknown name logs an error and
			// still falls through to true.
			var configGun = SGConfigManager.configGun.GetGunByName (itemName);
			if (configGun != null) {
				var isGrenade = configGun.isGrenadeType;
				if (isGrenade) {
					int	index = CheckGrenadeSlotEmpty (); 
					if (index == -1) {
						return false; // full slot grenade
					}
				} else {
					int index = CheckWeaponsSlotEmpty (); 
					if (index == -1) {
						return false; // full slot weapon
					}
				}
			} else {
				Debug.LogError ("Can't find config gun with name = " + itemName);
			}
		}
		return true;
	}

	/// <summary>
	/// Overwrites rateItemBuffDamage on the bullet of every main gun, picked-up gun and grenade,
	/// and buffs the skill. Repeated calls replace the value rather than stacking it.
	/// </summary>
	public void OnBuffDamageByItem (float _extraBuff)
	{
		for (int i = 0; i < mainGuns.Count; i++) {
			mainGuns [i].bullet.rateItemBuffDamage = _extraBuff;
		}
		foreach (var item in listGuns) {
			item.Value.bullet.rateItemBuffDamage = _extraBuff;
		}
		foreach (var item in listGrenadeItem) {
			item.Value.bullet.rateItemBuffDamage = _extraBuff;
		}

		if (specialSkill != null) {
			specialSkill.BuffDamageSpecialSkill (_extraBuff);
		}
	}

	/// <summary>
	/// Undoes OnBuffDamageByItem by writing 0 to the same bullets and passing 0 to the skill.
	/// </summary>
	public void OnResetBuffDamageItem ()
	{
		for (int i = 0; i < mainGuns.Count; i++) {
			mainGuns [i].bullet.rateItemBuffDamage = 0;
		}
		foreach (var item in listGuns) {
			item.Value.bullet.rateItemBuffDamage = 0;
		}
		foreach (var item in listGrenadeItem) {
			item.Value.bullet.rateItemBuffDamage = 0;
		}

		if (specialSkill != null) {
			specialSkill.BuffDamageSpecialSkill (0);
		}
	}
}
