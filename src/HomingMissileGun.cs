/*
 * Projectile launcher whose only change to BaseGun is scaling the bullet template's kinetic damage
 * by the gunner's homing bonus when initialised; updating and firing pass straight through to the
 * base gun.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomingMissileGun : BaseGun
{
    public override void InitGun()
    {
        base.InitGun();
        // Example: damage 100 with a bonus of 0.25 gives 125; the short cast drops any fraction.
        bullet.kineticDamage = (short)(bullet.kineticDamage * (1f + gunner.extraHomingDamage));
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
