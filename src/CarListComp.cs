/*
 * Builds the garage's character selection list and stores the chosen skin for each character in
 * PlayerPrefs. Start reloads the saved skins, then creates one list item and one garage car model
 * per configured character, and shows only the model at position selectedIdxCar. The static
 * listSkin holds one skin index per character position and is what SaveSkin and LoadSkin read and
 * write. LoadSkinCarModel writes the current SkinListComp choice into listSkin and saves it at
 * once. Hide and show slide the item strip sideways with iTween and toggle the item buttons, while
 * the drag hooks flag UI drags to the orbit camera.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

public class CarListComp : MonoBehaviour {

    private const string CAR_SKIN = "CarSkin";

    /// <summary>
    /// Position of the selected item in the character list; it indexes listCarItems and listSkin
    /// here, is used by CustomSetCameraPosition as its pose index, and is sent to the server as
    /// car_chosen.
    /// </summary>
    public static int selectedIdxCar = 0;

    public GameObject content;
    public GameObject carItemPrefab;
    public PrepareBattleUI prepareBattleUI;

    private List<CarItemComp> listCarItems = new List<CarItemComp>();

    public CameraOrbit camOrbit;

    public Transform PositionHideItem;
    public Transform PositionShowItem;

    /// <summary>
    /// One skin index per character, in GetAllChars order; LoadSkin rebuilds it before any item is
    /// created.
    /// </summary>
    public static List<int> listSkin = new List<int>();

	// Use this for initialization
	void Start () {
        SGConfigManager.configSkin.RebuildSkinGroupID();
        List<ConfigCharacterRecord> listCars = SGConfigManager.configCharacter.GetAllChars();

        // Skins must be loaded before the loop, because the selected item reads
        // listSkin[selectedIdxCar] while it is being built.
        LoadSkin();

        for (int i = 0; i < listCars.Count; i++)
        {
            GameObject gameObjCarItem = SGGameObjectUtils.LoadGameObject(content.transform, carItemPrefab);
            CarItemComp newCarItem = gameObjCarItem.GetComponent<CarItemComp>();

            if (newCarItem != null)
            {
                listCarItems.Add (newCarItem);

                newCarItem.idxCar = listCars[i].id;
                newCarItem.avatar.sprite = SpriteRepository.GetCharacterSprite(listCars[i].characterIcon);
                newCarItem.lbCharName.text = listCars[i].characterName;
                newCarItem.carName = listCars[i].carName;
                newCarItem.groupSkinID = listCars[i].groupSkinID;
                newCarItem.className = listCars[i].charClass;

                // Only the character's first voice path becomes the tap sound; a character without
                // voices gets no clip.
                int[] tapVoiceIds = SFXPath.GetVoicePathList(listCars[i].id);
                if (tapVoiceIds.Length > 0)
                {
                    newCarItem.TapClip = Resources.Load<AudioClip>(SFXPath.Paths[tapVoiceIds[0]]);
                }

                // Load new instance car model
                GameObject newInstanceCarModel = Instantiate(Resources.Load("Prefabs/CarsGarage/" + listCars[i].carGaragePrefab)) as GameObject;
                if (newInstanceCarModel != null)
                {
                    newCarItem.carModel = newInstanceCarModel;
                    // carPosition is "x;y;z" parsed with the invariant culture, so "1.5;0;-2"
                    // gives (1.5, 0, -2) on any device locale; any other part count leaves the
                    // model where it spawned and logs an error.
                    string[] listPositions = listCars[i].carPosition.Split(';');
                    if (listPositions.Length == 3)
                    {
                        newInstanceCarModel.transform.position = new Vector3(float.Parse(listPositions[0], CultureInfo.InvariantCulture), float.Parse(listPositions[1], CultureInfo.InvariantCulture), float.Parse(listPositions[2], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        Debug.LogError("CarPos Invalid! Index = " + i);
                    }
                    // Items that are not selected have their models hidden, their avatars dimmed
                    // to half brightness and their scale shrunk to 80%, so only one car is
                    // visible.
                    if (i != selectedIdxCar)
                    {
                        newInstanceCarModel.SetActive(false);
                        newCarItem.avatar.color = new Color(0.5f, 0.5f, 0.5f);
                        newCarItem.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                    }
                    else
                    {
                        // The item was just added at index i, which equals selectedIdxCar, so
                        // LoadSkinCarModel finds it; that call also writes the seeded skin back
                        // into listSkin and saves.
                        SkinListComp.selectedIdxSkin = listSkin[selectedIdxCar];
                        LoadSkinCarModel();

                        newInstanceCarModel.SetActive(true);
                        newCarItem.glow.SetActive(true);
                        newCarItem.selectBorder.SetActive(true);
                        newCarItem.ButtonSkin.gameObject.SetActive(true);
                        prepareBattleUI.LoadSkin(listCars[i].groupSkinID);

                        newCarItem.lbClassName.text = newCarItem.className;
                        newCarItem.iconClass.sprite = SpriteRepository.GetCharClassesSprite(newCarItem.className);
                        // The class label gets a rich-text color and the icon the same RGB, e.g.
                        // Tanker #2991FF is 41,145,255; any other class name keeps plain text and
                        // an untinted icon.
                        if (newCarItem.className == "Tanker")
                        {
                            newCarItem.lbClassName.text = "<color=#2991FFFF>" + newCarItem.className + "</color>";
                            newCarItem.iconClass.color = new Color(41f / 255f, 145f / 255f, 255f / 255f, 1f);
                        }
                        else if (newCarItem.className == "Fighter")
                        {
                            newCarItem.lbClassName.text = "<color=#FFCE31FF>" + newCarItem.className + "</color>";
                            newCarItem.iconClass.color = new Color(255f / 255f, 206f / 255f, 49f / 255f, 1f);
                        }
                        else if (newCarItem.className == "Assassin")
                        {
                            newCarItem.lbClassName.text = "<color=#FD2929FF>" + newCarItem.className + "</color>";
                            newCarItem.iconClass.color = new Color(253f / 255f, 41f / 255f, 41f / 255f, 1f);
                        }
                    }
                }
                
                gameObjCarItem.SetActive(true);
            }
        }	
	}

    void OnEnable()
    {
        // Reapplies the skin picked in the skin picker when the list becomes visible again; Unity
        // runs the first OnEnable before Start, when listCarItems is still empty, so the range
        // check skips it.
        LoadSkinCarModel();
    }

    public void ButtonShowSkinList()
    {
        listCarItems[selectedIdxCar].ShowSkinList();
    }

    public void LoadSkinCarModel()
    {
        if (selectedIdxCar < listCarItems.Count && selectedIdxCar >= 0)
        {
            listCarItems[selectedIdxCar].LoadSkinCarModel(SkinListComp.selectedIdxSkin);
            listSkin[selectedIdxCar] = SkinListComp.selectedIdxSkin;
            SaveSkin();
        }        
    }

    /// <summary>
    /// Serializes listSkin as "index,skin" pairs joined by ';', so skins 2, 0 and 5 give
    /// "0,2;1,0;2,5"; an empty list stores an empty string.
    /// </summary>
    public static void SaveSkin()
    {
        string saveData = string.Empty;
        for (int i = 0; i < listSkin.Count; i++)
        {
            saveData += i + "," + listSkin[i];
            if (i < listSkin.Count - 1)
            {
                saveData += ";";
            }
        }
        PlayerPrefs.SetString(CAR_SKIN, saveData);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Resets listSkin to one zero per configured character, overlays the saved pairs by index,
    /// then saves, so the stored string is rewritten to the current character count.
    /// </summary>
    public static void LoadSkin()
    {
        listSkin.Clear();
        List<ConfigCharacterRecord> listCars = SGConfigManager.configCharacter.GetAllChars();
        for (int i = 0; i < listCars.Count; i++)
        {
            listSkin.Add(0);
        }

        if (PlayerPrefs.HasKey(CAR_SKIN))
        {
            string info = PlayerPrefs.GetString(CAR_SKIN);
            string[] listInfo = info.Split(';');
            foreach (string ele in listInfo)
            {
                string[] dataSplits = ele.Split(',');
                int idx = int.Parse(dataSplits[0]);
                int skinIdx = int.Parse(dataSplits[1]);
                listSkin[idx] = skinIdx;
            }
        }

        SaveSkin();
    }

    public void OnBeginDrag()
    {
        if (camOrbit != null)
        {
            // Tells the orbit camera that the current drag belongs to the UI; OnEndDrag clears the
            // flag.
            camOrbit.isDragingUI = true;
        }
    }

    public void OnEndDrag()
    {
        if (camOrbit != null)
        {
            camOrbit.isDragingUI = false;
        }

    }

    public void HideCarItems()
    {
        Vector3 endValue = PositionHideItem.position;

        for (int i = 0; i < listCarItems.Count; i++)
        {
            // An item without a Button is logged and skipped, so the loop continues.
            try
            {
                listCarItems[i].GetComponent<Button>().interactable = false;
            }
            catch (System.Exception e)
            {
                Debug.Log(e.StackTrace);
            }
        }

        // Only x and z of the target are used; y is replaced by the strip's current height, so the
        // strip slides horizontally over 0.25 s.
        endValue.y = content.transform.position.y;
        iTween.MoveTo(content, iTween.Hash("position", endValue, "easetype", iTween.EaseType.linear, "time", 0.25f));
    }

    /// <summary>
    /// Reverse of HideCarItems: re-enables the item buttons and slides the strip back toward
    /// PositionShowItem at its current height.
    /// </summary>
    public void ShowCarItems()
    {
        Vector3 endValue = PositionShowItem.position;

        for (int i = 0; i < listCarItems.Count; i++)
        {
            try
            {
                listCarItems[i].GetComponent<Button>().interactable = true;
            }
            catch (System.Exception e)
            {
                Debug.Log(e.StackTrace);
            }
        }

        endValue.y = content.transform.position.y;
        iTween.MoveTo(content, iTween.Hash("position", endValue, "easetype", iTween.EaseType.linear, "time", 0.25f));
    }
}
