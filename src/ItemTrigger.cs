/*
 * Reports a car touching a trap to ColosseumTrapHandler.TrapTrigger with this object's index. It
 * does this both for trigger colliders and for solid collisions.
 */
using UnityEngine;

public class ItemTrigger : MonoBehaviour
{
	public GameObject TrapObj;
	public int index;

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("CarCollider"))
		{
			// The handler is null while nothing is subscribed, and invoking it then would throw.
			if (ColosseumTrapHandler.TrapTrigger != null)
			{
				ColosseumTrapHandler.TrapTrigger(index);
			}
		}
	}

	void OnCollisionEnter(Collision other)
	{
		if (other.transform.CompareTag("CarCollider"))
		{
			if (ColosseumTrapHandler.TrapTrigger != null)
			{
				ColosseumTrapHandler.TrapTrigger(index);
			}
		}
	}
}
