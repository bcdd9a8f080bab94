/*
 * Heavy gun with recoil. When the base gun reports a shot, it pushes the car backward with an
 * impulse of 3000 at the car root's position, unless the car's properties mark it immune to shock.
 * It returns whether the base shot happened.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mortar : BaseGun
{
    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (base.Fire(position, dir, target, listIgnoreCols, isCriticalDamage))
        {
            if (!transform.root.GetComponent<CarProperties>().immuneShock)
            {
                Rigidbody rg = transform.root.GetComponent<RCCCarControllerV2>().rigid;
                // The force is applied at the root's own position, so it shoves the car straight
                // back without adding spin.
                rg.AddForceAtPosition(-transform.root.forward * 3000, transform.root.position, ForceMode.Impulse);
            }
            return true;
        }
        return false;
    }
}
