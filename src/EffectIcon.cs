/*
 * Singleton HUD strip of status-effect icons with at most one icon per effect id. AddEffectIcon
 * builds an icon from the effect's config record and registers it in the dictionary.
 * ReapplyEffectIcon resets an existing icon's duration, and RemoveEffectIcon destroys it. The
 * dictionary and the children of content are expected to stay in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EffectIcon : ManualSingletonMono<EffectIcon>
{
    public GameObject content;
    public GameObject iconPrefab;

    [HideInInspector]
    public PlayerControllerNetwork refPlayerMe = null;

    /// <summary>
    /// Keyed by config effect id; a key's presence is what blocks duplicates and allows reapplying.
    /// </summary>
    public Dictionary<int, ItemEffectIcon> dictEffectIcons = new Dictionary<int, ItemEffectIcon>();
    /// <summary>
    /// The cap counts child objects under content, so any child not created here also uses up a
    /// slot.
    /// </summary>
    private const int maxIcon = 8;
    public void AddEffectIcon(int idEffect)
    {
        // No icons are added while the local player is dead; with no player reference set, this
        // check is skipped.
        if (refPlayerMe != null)
        {
            if (refPlayerMe.carProps.IsDie)
            {
                return;
            }
        }

        // A repeated effect is ignored here; callers refresh its timer through ReapplyEffectIcon.
        if (dictEffectIcons.ContainsKey(idEffect))
        {
            return;
        }
        // Once eight icons are shown, new effects are dropped, not queued.
        if (content.transform.childCount >= maxIcon)
        {
            return;
        }
        ConfigEffectRecord configEffectRecord = SGConfigManager.configEffect.GetInfoEffectByID(idEffect);
        if (configEffectRecord == null)
        {
            Debug.LogError("Can't get ConfigEffect with id = " + idEffect);
            return;
        }

        var iconObj = SGGameObjectUtils.LoadGameObject(content.transform, iconPrefab.gameObject);
        if (iconObj != null)
        {
            ItemEffectIcon itemEffectIcon = iconObj.GetComponent<ItemEffectIcon>();
            if (itemEffectIcon != null)
            {
                itemEffectIcon.id = configEffectRecord.id;
                itemEffectIcon.Duration = configEffectRecord.duration;
                // Icon source order: weapon item, then passive, special and support skill; if all
                // are empty, the prefab's own sprite stays.
                if (configEffectRecord.iconWeaponItem != string.Empty)
                {
                    itemEffectIcon.imageIcon.sprite = SpriteRepository.GetWeaponItemSprite(configEffectRecord.iconWeaponItem);
                }
                else if (configEffectRecord.iconPassiveSkill != string.Empty)
                {
                    itemEffectIcon.imageIcon.sprite = SpriteRepository.GetPassiveSkillSprite(configEffectRecord.iconPassiveSkill);
                }
                else if (configEffectRecord.iconSpecialSkill != string.Empty)
                {
                    itemEffectIcon.imageIcon.sprite = SpriteRepository.GetSpecialSkillSprite(configEffectRecord.iconSpecialSkill);
                }
                else if (configEffectRecord.iconSupportSkill != string.Empty)
                {
                    itemEffectIcon.imageIcon.sprite = SpriteRepository.GetSupportSkillSprite(configEffectRecord.iconSupportSkill);
                }

                // Green border for buffs, red for everything else.
                if (configEffectRecord.isBuff)
                {
                    itemEffectIcon.border.color = Color.green;
                }
                else
                {
                    itemEffectIcon.border.color = Color.red;
                }
                iconObj.SetActive(true);
                dictEffectIcons.Add(itemEffectIcon.id, itemEffectIcon);
            }
        }
    }

    public void ReapplyEffectIcon(int idEffect)
    {
        if (refPlayerMe != null)
        {
            if (refPlayerMe.carProps.IsDie)
            {
                return;
            }
        }

        if (!dictEffectIcons.ContainsKey(idEffect))
        {
            return;
        }

        ConfigEffectRecord configEffectRecord = SGConfigManager.configEffect.GetInfoEffectByID(idEffect);
        if (configEffectRecord == null)
        {
            Debug.LogError("Can't get ConfigEffect with id = " + idEffect);
            return;
        }

        // Replaces the remaining time with the full configured duration instead of adding to it.
        dictEffectIcons[idEffect].Duration = configEffectRecord.duration;
    }

    public void RemoveEffectIcon(int idEffect)
    {
        if (dictEffectIcons.ContainsKey(idEffect))
        {
            // Destroys the icon and removes its key, so the same effect can be added again later;
            // unknown ids are ignored.
            Destroy(dictEffectIcons[idEffect].gameObject);
            dictEffectIcons.Remove(idEffect);
        }
    }
}
