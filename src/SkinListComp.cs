/*
 * Shows the skins of one skin group as a grid of items. Existing items are reused by position,
 * more are created when needed, and extra ones are hidden. Ownership and selection are marked on
 * each item. The grid slides in and out with iTween. The static selectedIdxSkin, an index within
 * the current group, is shared with SkinItemComp, which changes it on click. SetCarModel passes
 * the preview model to every item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinListComp : MonoBehaviour
{
    public static int selectedIdxSkin;

    public GameObject content;
    public GameObject SkinItemPrefab;
    public PrepareBattleUI prepareBattleUI;

    public CarItemComp CarItem;
    public Transform PositionHideItem;
    public Transform PositionShowItem;

    [HideInInspector]
    public int groupSkinID;

    private List<ConfigSkinRecord> configSkins;
    private List<SkinItemComp> listSkinItem = new List<SkinItemComp>();

    public void ShowSkinList()
    {
        gameObject.SetActive(true);
        SGConfigManager.configSkin.RebuildSkinGroupID();
        if (configSkins != null)
        {
            configSkins.Clear();
        }
        // The list fetched here is shared by reference with every item, and each item reads its
        // skin by index from it.
        configSkins = SGConfigManager.configSkin.GetSkinsByGroup(groupSkinID);
        GameObject skin;
        for (int i = 0; i < configSkins.Count; i++)
        {
            // This is true only when i is past the existing items. With 3 items and 5 skins, items
            // 0 to 2 are reused and 3 and 4 are created. The Count == 0 test is already covered by
            // i >= Count.
            bool makeItem = (listSkinItem.Count == 0) || (i >= listSkinItem.Count);
            if (makeItem)
            {
                skin = SGGameObjectUtils.LoadGameObject(content.transform, SkinItemPrefab);
            }
            else
            {
                skin = listSkinItem[i].gameObject;
            }
            SkinItemComp item = skin.GetComponent<SkinItemComp>();
            item.idxSkin = i;
            item.lbSkinName.text = configSkins[i].skinName;
            item.groupSkinID = groupSkinID;
            item.configSkins = configSkins;
            item.skinIcon.sprite = Resources.Load<Sprite>("Skin_icon/" + configSkins[i].skinIcon);
            // Ownership is worked out again each time the list is shown; with no PlayerMe every
            // skin counts as not owned and shows the lock.
            configSkins[i].isOwned = SGPlayersManager.Instance.PlayerMe != null && SGPlayersManager.Instance.PlayerMe.ListOwnedSkins.Contains(configSkins[i].id);
            item.imgLock.gameObject.SetActive(!configSkins[i].isOwned);
            if (i != selectedIdxSkin)
            {
                // Default appearance
                item.glow.SetActive(false);
                item.selectBorder.SetActive(false);
                item.skinIcon.color = new Color(0.5f, 0.5f, 0.5f, 1);
                item.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
            else
            {
                item.glow.SetActive(true);
                item.selectBorder.SetActive(true);
                item.skinIcon.color = Color.white;
                item.transform.localScale = Vector3.one;
            }
            if (makeItem)
            {
                listSkinItem.Add(item);
            }
        }
        // This handles a group with fewer skins than existing items: with 5 items and 2 skins,
        // items 2 to 4 are hidden rather than destroyed.
        for (int i = 0; i < listSkinItem.Count; i++)
        {
            listSkinItem[i].gameObject.SetActive(i < configSkins.Count);
        }
        // The grid layout is enabled before the slide-in so that the positions of the reused and
        // new items are set.
        content.GetComponent<GridLayoutGroup>().enabled = true;
        ShowSkinItems();
    }

    public void ClearList()
    {
        for (int i = 0; i < listSkinItem.Count; i++)
        {
            Destroy(listSkinItem[i].gameObject);
        }
        listSkinItem.Clear();
    }

    public void SetCarModel(GameObject model)
    {
        for (int i = 0; i < listSkinItem.Count; i++)
        {
            listSkinItem[i].carModel = model;
            // Only the item at selectedIdxSkin applies its texture, so the new model shows the
            // currently selected skin.
            if (i == selectedIdxSkin)
            {
                listSkinItem[i].LoadSkinCarModel(i);
            }
        }
    }

    public void SetSkinIcon(Sprite icon)
    {
        for (int i = 0; i < listSkinItem.Count; i++)
        {
            listSkinItem[i].skinIcon.sprite = icon;
        }
    }

    public void HideSkinItems()
    {
        Vector3 endValue = PositionHideItem.position;
        for (int i = 0; i < listSkinItem.Count; i++)
        {
            // The exception is caught per item, so an item without a Button only logs a stack
            // trace and the other items are still handled.
            try
            {
                listSkinItem[i].GetComponent<Button>().interactable = false;
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.StackTrace);
            }
        }
        // The current y is kept, so the content moves only to the x and z of PositionHideItem,
        // over 0.25 seconds at a constant speed.
        endValue.y = content.transform.position.y;
        iTween.MoveTo(content, iTween.Hash("position", endValue, "easetype", iTween.EaseType.linear, "time", 0.25f));
    }

    public void ShowSkinItems()
    {
        Vector3 endValue = PositionShowItem.position;
        for (int i = 0; i < listSkinItem.Count; i++)
        {
            try
            {
                listSkinItem[i].GetComponent<Button>().interactable = true;
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.StackTrace);
            }
        }
        // As in HideSkinItems, only x and z change, here toward PositionShowItem, and the buttons
        // were made clickable first.
        endValue.y = content.transform.position.y;
        iTween.MoveTo(content, iTween.Hash("position", endValue, "easetype", iTween.EaseType.linear, "time", 0.25f));
    }
}
