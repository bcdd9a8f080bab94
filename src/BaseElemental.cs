using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area hit (explosion, cloud) that carries status effects: the projectile or effect that spawns
/// it sets the owner of each entry of listEffectInstance. Every car that enters its trigger, other
/// than the owner's and the owner's allies, is told it was hit (CarEventHandler.OnHitByElemental)
/// and gets its own copy of each effect.
/// </summary>
public class BaseElemental : MonoBehaviour
{
    public List<StatusEffect> listEffectInstance = new List<StatusEffect>();

    protected virtual void OnTriggerEnter(Collider col)
    {
        GameObject car = col.transform.root.gameObject;
        CarProperties carProps = car.GetComponent<CarProperties>();
        CarEventHandler carEvent = car.GetComponent<CarEventHandler>();
        if (carProps == null || carEvent == null || carProps.IsDie || !CanAffect(car))
        {
            return;
        }

        carEvent.OnHitByElemental(this);
        if (carProps.statusEffectManager == null)
        {
            return;
        }
        for (int i = 0; i < listEffectInstance.Count; i++)
        {
            if (listEffectInstance[i] != null)
            {
                carProps.statusEffectManager.AddEffect(Instantiate(listEffectInstance[i]), car);
            }
        }
    }

    protected uint OwnerId
    {
        get { return listEffectInstance.Count > 0 && listEffectInstance[0] != null ? listEffectInstance[0].ownerID : 0u; }
    }

    /// <summary>
    /// Whether a car is hit: not the owner's car, nor, in a team match, a car of the owner's team;
    /// offline the player's hits reach the enemies and the enemies' hits reach the player.
    /// </summary>
    protected virtual bool CanAffect(GameObject car)
    {
        uint ownerId = OwnerId;
        PlayerControllerNetwork pNet = car.GetComponent<PlayerControllerNetwork>();
        if (pNet != null)
        {
            if (pNet.unetId == ownerId)
            {
                return false;
            }
            if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint)
            {
                PlayerModel owner;
                if (Singleton<SGPlayersManager>.Instance.unetPlayers.TryGetValue(ownerId, out owner) && owner.pNet != null)
                {
                    return owner.pNet.team != pNet.team;
                }
            }
            return true;
        }

        BaseController controller = car.GetComponent<BaseController>();
        if (controller == null || controller.id == ownerId)
        {
            return false;
        }
        SpawnManager spawnManager = ManualSingletonMono<SpawnManager>.Instance;
        bool ownerIsPlayer = spawnManager != null && spawnManager.player != null && spawnManager.player.id == ownerId;
        return ownerIsPlayer != car.CompareTag("Player");
    }
}
