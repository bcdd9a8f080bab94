/*
 * Data holder for a pickup item, with its type, id, effect prefab and tuning values set in the
 * inspector. Awake overwrites the spriteRenderer and col fields with components from the same
 * object.
 */
using UnityEngine;

public class BaseItem : MonoBehaviour
{
    public ItemType itemType;
    public int id;
    public GameObject collideFx;

    public string itemNamePrefab = string.Empty;

    public ushort recoverHP_Percent = 10;
    public ushort armorGauge = 100;
    public ushort amount = 4;
    public float highDamage = .25f;
    public float duration = 5;
    public float timeSpawn = 5;

    public SpriteRenderer spriteRenderer;
    public Collider col;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        col = GetComponent<Collider>();
    }
}
