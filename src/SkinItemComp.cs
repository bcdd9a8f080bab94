/*
 * Handles a click on one skin entry. It restores the default look of the sibling entry whose
 * idxSkin matches SkinListComp.selectedIdxSkin, then records the new index as the selected skin,
 * both globally and for the current car, and saves it. The clicked entry is highlighted, and the
 * skin texture is applied to the car model. The unlock menu is shown when the skin is not owned.
 * LoadSkinCarModel is also called by SkinListComp.SetCarModel to apply the selected skin to a new
 * model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinItemComp : MonoBehaviour
{
    public InfoUIController refInfoUI;
    public PrepareBattleUI prepareBattleUI;

    public GameObject glow;
    public GameObject selectBorder;

    public Image skinIcon;
    public Text lbSkinName;
    public Image imgLock;

    [HideInInspector]
    public GameObject carModel;
    [HideInInspector]
    public int idxSkin;
    [HideInInspector]
    public int groupSkinID;
    [HideInInspector]
    public List<ConfigSkinRecord> configSkins;
    [HideInInspector]
    public bool isLoaded = false;

    public void OnItemClick()
    {
        if (SkinListComp.selectedIdxSkin == idxSkin)
            return;

        // Siblings are scanned for the entry that was selected before, and only the first match is
        // reset.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            GameObject child = transform.parent.GetChild(i).gameObject;
            if (child.GetComponent<SkinItemComp>() != null)
            {
                SkinItemComp item = child.GetComponent<SkinItemComp>();
                if (item.idxSkin == SkinListComp.selectedIdxSkin)
                {
                    item.glow.SetActive(false);
                    item.selectBorder.SetActive(false);
                    item.skinIcon.color = new Color(0.5f, 0.5f, 0.5f, 1);
                    item.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                    break;
                }
            }
        }

        SkinListComp.selectedIdxSkin = idxSkin;
        // The skin choice is stored per car, indexed by the selected car, and SaveSkin is called
        // right away to store the change.
        CarListComp.listSkin[CarListComp.selectedIdxCar] = idxSkin;
        CarListComp.SaveSkin();
                
        glow.SetActive(true);
        selectBorder.SetActive(true);
        skinIcon.color = Color.white;
        transform.localScale = Vector3.one;
        LoadSkinCarModel(idxSkin);
        refInfoUI.ShowUnlockMenu(!configSkins[idxSkin].isOwned);
    }

    public void LoadSkinCarModel(int index)
    {
        // When the texture cannot be loaded, the method returns before the name label or
        // prepareBattleUI change, so the model keeps its current texture.
        Texture skin = Resources.Load<Texture>("Sprites/Skins/" + configSkins[index].skinBody);
        if (skin == null)
            return;
        Transform Mesh = carModel.transform.FindChild("Mesh");
        if (Mesh != null)
        {
            for (int i = 0; i < Mesh.transform.childCount; i++)
            {
                GameObject go = Mesh.transform.GetChild(i).gameObject;
                // Only the children of "Mesh" whose names contain "Wheel" or "body" get the
                // texture. Contains is case-sensitive, so a child named "Body" is skipped.
                if (go.name.Contains("Wheel") || go.name.Contains("body"))
                {
                    MeshRenderer mr = go.GetComponent<MeshRenderer>();
                    // In Unity, reading .material gives this renderer its own material instance,
                    // so other objects that share the original material keep their texture.
                    mr.material.SetTexture("_MainTex", skin);
                }
            }
        }
        refInfoUI.lbCarName.text = configSkins[index].skinName;

        // The model still shows an unowned skin as a preview, but the battle setup uses skin 0 for
        // it.
        if (configSkins[index].isOwned)
        {
            // Select action changed skin
            prepareBattleUI.selectedSkinIndex = index;
        }
        else
        {
            // Apply default skin
            prepareBattleUI.selectedSkinIndex = 0;
        }
        prepareBattleUI.LoadSkin(groupSkinID);
    }
}
