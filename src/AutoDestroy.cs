/*
 * Once an effect has been enabled for a while, it is returned to its pool, hidden or destroyed,
 * depending on typeDestroy. Every enable, which for a pooled instance is every spawn, starts the
 * timer again. MUZZLE ends after the fixed one-second wait. The other cases add time, so time = 2
 * ends the effect 3 seconds after enable.
 */
using System.Collections;
using UnityEngine;
using PathologicalGames;

public class AutoDestroy : MonoBehaviour
{
    public enum TypeDestroy
    {
        NONE,
        MUZZLE,
        COLLIDEHIT,
        GET_ITEM_FX,
        EFFECT,
    }

    public TypeDestroy typeDestroy = TypeDestroy.NONE;
    public float time;
    WaitForSeconds delay;

    void Awake()
    {
        // Created once and reused by every run of the coroutine, so no new wait object is
        // allocated per spawn.
        delay = new WaitForSeconds(1f);
    }

    void Start()
    {

    }

    void OnEnable()
    {
        StartCoroutine(Destroy_Coroutine());
    }

    IEnumerator Destroy_Coroutine()
    {
        yield return delay;

        switch (typeDestroy)
        {
            case TypeDestroy.MUZZLE:
                gameObject.SetActive(false);
                break;

            case TypeDestroy.COLLIDEHIT:
                PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Despawn(transform, time);
                break;

            case TypeDestroy.GET_ITEM_FX:
                // Here the wait is done in the coroutine, so the parent is cleared only after time
                // has passed and just before the despawn.
                yield return new WaitForSeconds(time);
                transform.parent = null;
                PoolManager.Pools[DefinedPoolName.GET_ITEM_FX].Despawn(transform);
                break;

            case TypeDestroy.EFFECT:
                PoolManager.Pools[DefinedPoolName.EFFECTS].Despawn(transform, time);
                break;

            default:
                Destroy(gameObject, time);
                break;
        }
    }
}
