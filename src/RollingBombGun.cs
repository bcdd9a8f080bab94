/*
 * BaseGun with no behaviour of its own: updating and firing pass the same arguments straight to
 * the base gun.
 */
using System.Collections.Generic;
using UnityEngine;

public class RollingBombGun : BaseGun
{
    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        return base.Fire(position, dir, target, listIgnoreCols, isCriticalDamage);
    }
}
