/*
 * Pairs an integer index with a Unity Coroutine handle in one holder.
 */
using UnityEngine;
using MovementEffects;

public class TrapCoroutine
{
    public int index;
    public Coroutine coroutine;
}
