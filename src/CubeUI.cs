/*
 * Model of one kind of cube (loot box) in the cube viewer; OpenCubeUI keeps one per LootBoxType.
 * ActivateCube shows it closed, OpenedAnim plays its opening. The opening animation ends with the
 * animation event OpenCubeEvents.OpenCube, which lets OpenCubeUI show the cards.
 */
using UnityEngine;

public class CubeUI : MonoBehaviour
{
    public Animator animator;

    public void ActivateCube()
    {
        gameObject.SetActive(true);
        animator.SetBool("Opened", false);
    }

    public void OpenedAnim()
    {
        animator.SetBool("Opened", true);
    }
}
