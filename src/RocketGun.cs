/*
 * Rocket launcher whose only change to BaseGun is scaling bullet speed by the gunner's missile
 * speed bonus; the short cast truncates, so 50 × 1.15 = 57.5 becomes 57.
 */
using System.Collections.Generic;
using UnityEngine;

public class RocketGun : BaseGun
{

    public override void InitGun()
    {
        base.InitGun();
        bullet.speed = (short)(bullet.speed * (1f + gunner.extraPowerMissileSpeed));
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        return base.Fire(position, dir, target, listIgnoreCols, isCriticalDamage);
    }
}
