/*
 * Mine layer that scales explosive damage by the gunner's grenade bonus when initialised. It
 * always drops the target and the critical flag and aligns each mine with the gun's parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProximityMine : BaseGun
{
    #region MonoBehaviour

    public override void InitGun()
    {
        base.InitGun();
        bullet.explosiveDamage = (short)(bullet.explosiveDamage * (1f + gunner.extraGrenadeDamage));
    }

    #endregion

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (transform.parent != null)
        {
            // Uses the parent's rotation, so the caller's direction is ignored whenever the gun
            // has a parent.
            dir = transform.parent.rotation;
        }
        return base.Fire(position, dir, null, listIgnoreCols, false);
    }
}
