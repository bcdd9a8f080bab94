/*
 * Kills any car that enters this trigger: offline controllers have CurrentHP set to 0, using
 * AIController for Enemy-tagged roots and PlayerController otherwise.
 */
using UnityEngine;

public class RestrictArea : MonoBehaviour {
	void OnTriggerEnter(Collider col)
	{
		if (col.transform.root.GetComponent<BaseController>()) {
			if (col.transform.root.CompareTag("Enemy")){
				col.transform.root.GetComponent<AIController>().CurrentHP = 0;
			}
			else {
				col.transform.root.GetComponent<PlayerController>().CurrentHP = 0;
			}
		}
        else if(col.transform.root.GetComponent<PlayerControllerNetwork>())
        {
            var player = col.transform.root.GetComponent<PlayerControllerNetwork>();
            // Only the owning instance of a living network player acts, sending 9000 damage
            // through the server command.
            if (player.isLocalPlayer && !player.carProps.IsDie)
            {
                player.TotalDamage = 0;
                player.CallCmdSendDamage(9000, player.unetId);
            }
        }
	}
}
