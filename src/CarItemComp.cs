/*
 * One car of the garage car list (CarListComp fills it from the character config). Clicking it
 * selects the car: the previous item is greyed out and its model hidden, this car's model, glow,
 * border and skin button show, its saved skin is applied, the choice is stored where the match
 * reads it (CarListComp.selectedIdxCar for rooms and practice, OverloadSFS.playerPrefabIndex for
 * the UNet spawn message), the room is told through the car_chosen user variable when the player
 * sits in one, and OnCarSelected is raised (CustomSetCameraPosition moves the camera). The item
 * template sits in the scene, so its references to the skin list and PrepareBattleUI hold in every
 * copy.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

public class CarItemComp : MonoBehaviour
{
    /// <summary>Raised with the car id when the player selects a car.</summary>
    public static event Action<int> OnCarSelected;

    public Image avatar;
    public Image iconClass;
    public Text lbCharName;
    public Text lbClassName;
    public GameObject glow;
    public GameObject selectBorder;
    public Button ButtonSkin;

    public SkinListComp skinList;
    public PrepareBattleUI prepareBattleUI;

    [HideInInspector]
    public int idxCar;
    [HideInInspector]
    public int groupSkinID;
    [HideInInspector]
    public string carName;
    [HideInInspector]
    public string className;
    [HideInInspector]
    public GameObject carModel;
    /// <summary>Voice line played when the car is tapped (set by CarListComp).</summary>
    [HideInInspector]
    public AudioClip TapClip;

    public void OnItemClick()
    {
        if (CarListComp.selectedIdxCar == idxCar)
            return;

        for (int i = 0; i < transform.parent.childCount; i++)
        {
            CarItemComp item = transform.parent.GetChild(i).GetComponent<CarItemComp>();
            if (item != null && item.idxCar == CarListComp.selectedIdxCar)
            {
                item.SetSelected(false);
                break;
            }
        }

        CarListComp.selectedIdxCar = idxCar;
        OverloadSFS.playerPrefabIndex = (short)idxCar;
        SetSelected(true);

        SkinListComp.selectedIdxSkin = CarListComp.listSkin[idxCar];
        LoadSkinCarModel(SkinListComp.selectedIdxSkin);

        if (TapClip != null && CustomMusicController.instance != null)
        {
            CustomMusicController.instance.Play3DSFX(TapClip, transform.position, 0f, true, CustomMusicController.VOLUME_SFX);
        }

        if (OverloadSFS.Instance != null && OverloadSFS.Instance.SFS != null && OverloadSFS.Instance.SFS.IsConnected)
        {
            Room room = OverloadSFS.Instance.SFS.LastJoinedRoom;
            if (room != null && room.ContainsVariable("listPlayerInRoom"))
            {
                List<UserVariable> data = new List<UserVariable>();
                data.Add(new SFSUserVariable(LobbyConstants.USER_VAR_CAR_CHOSEN, idxCar));
                OverloadSFS.Instance.SFS.Send(new SetUserVariablesRequest(data));
            }
        }

        if (OnCarSelected != null)
        {
            OnCarSelected(idxCar);
        }
    }

    /// <summary>Shows this item and its car model as selected or not (CarListComp's look).</summary>
    public void SetSelected(bool isSelected)
    {
        if (carModel != null)
        {
            carModel.SetActive(isSelected);
        }
        glow.SetActive(isSelected);
        selectBorder.SetActive(isSelected);
        ButtonSkin.gameObject.SetActive(isSelected);
        if (!isSelected)
        {
            avatar.color = new Color(0.5f, 0.5f, 0.5f);
            transform.localScale = new Vector3(0.8f, 0.8f, 1);
            return;
        }
        avatar.color = Color.white;
        transform.localScale = Vector3.one;

        lbClassName.text = className;
        iconClass.sprite = SpriteRepository.GetCharClassesSprite(className);
        if (className == "Tanker")
        {
            lbClassName.text = "<color=#2991FFFF>" + className + "</color>";
            iconClass.color = new Color(41f / 255f, 145f / 255f, 255f / 255f, 1f);
        }
        else if (className == "Fighter")
        {
            lbClassName.text = "<color=#FFCE31FF>" + className + "</color>";
            iconClass.color = new Color(255f / 255f, 206f / 255f, 49f / 255f, 1f);
        }
        else if (className == "Assassin")
        {
            lbClassName.text = "<color=#FD2929FF>" + className + "</color>";
            iconClass.color = new Color(253f / 255f, 41f / 255f, 41f / 255f, 1f);
        }
    }

    /// <summary>Opens the skin list of this car's skin group on this car's model.</summary>
    public void ShowSkinList()
    {
        skinList.CarItem = this;
        skinList.groupSkinID = groupSkinID;
        skinList.ShowSkinList();
        skinList.SetCarModel(carModel);
    }

    /// <summary>
    /// Puts the texture of the group's skin idxSkin on the model's wheels and body and makes it
    /// the match skin when the player owns it (else the default skin).
    /// </summary>
    public void LoadSkinCarModel(int idxSkin)
    {
        List<ConfigSkinRecord> skins = SGConfigManager.configSkin.GetSkinsByGroup(groupSkinID);
        if (skins == null || idxSkin < 0 || idxSkin >= skins.Count)
        {
            return;
        }
        ConfigSkinRecord skin = skins[idxSkin];
        skin.isOwned = SGPlayersManager.Instance.PlayerMe != null && SGPlayersManager.Instance.PlayerMe.ListOwnedSkins.Contains(skin.id);
        Texture texture = Resources.Load<Texture>("Sprites/Skins/" + skin.skinBody);
        Transform mesh = carModel != null ? carModel.transform.FindChild("Mesh") : null;
        if (texture != null && mesh != null)
        {
            for (int i = 0; i < mesh.childCount; i++)
            {
                GameObject part = mesh.GetChild(i).gameObject;
                if (part.name.Contains("Wheel") || part.name.Contains("body"))
                {
                    MeshRenderer mr = part.GetComponent<MeshRenderer>();
                    if (mr != null)
                    {
                        mr.material.SetTexture("_MainTex", texture);
                    }
                }
            }
        }
        prepareBattleUI.selectedSkinIndex = skin.isOwned ? idxSkin : 0;
        prepareBattleUI.LoadSkin(groupSkinID);
    }
}
