/*
 * Runs the create-room panel: the player picks a mode or cycles through maps, map and mode stay
 * paired, and a createCustomRoom extension request is sent. The pairing maps index 0 to mode 1, 1
 * to mode 2 and 2 to mode 0. Choosing a mode sets the map index one step before its map, then
 * calls OnClickedSelectMap(1) to land on it. The mode index also picks which child of gameModes
 * has its highlight Image enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class CreateRoomUI : MonoBehaviour {


    /// <summary>
    /// Index into the map config, also passed directly to GetMapByID as the map id.
    /// </summary>
    private int curSelectedIndexMap = 0;
    /// <summary>
    /// Mode index, 0 to 2, which is also the gameModes child index.
    /// </summary>
    private int  curSelectedMode = 0;

    public Text lbMapName;
    public Text lbMode;
    public Image imgMap;

    public InputField inputPass;

    public GameObject gameModes;

    /// <summary>
    /// Set when a create request is sent; nothing in this class clears it, so later clicks are
    /// ignored until other code resets it.
    /// </summary>
    [HideInInspector]
    public bool onCreatingRoom;

    void OnEnable()
    {
        inputPass.text = string.Empty;
        // Random.Range with ints excludes the upper bound, so the panel opens on mode 0, 1 or 2.
        OnClickedSelectMode(Random.Range(0, 3));
    }

    public void OnClickedSelectMap(int step)
    {
        // Wraps around: with three maps, stepping +1 from 2 gives 0 and stepping -1 from 0 gives
        // 2.
        curSelectedIndexMap += step;

        if (curSelectedIndexMap >= SGConfigManager.configMaps.Records.Count)
        {
            curSelectedIndexMap = 0;
        }
        else if (curSelectedIndexMap < 0)
        {
            curSelectedIndexMap = SGConfigManager.configMaps.Records.Count - 1;
        }

        ConfigMapRecord config = SGConfigManager.configMaps.GetMapByID(curSelectedIndexMap);

        if (config != null)
        {
            imgMap.sprite = SpriteRepository.GetMapSprite(config.iconName);
            lbMapName.text = config.titleName;

            // The old mode's highlight is turned off before the map picks a new mode; map indexes
            // above 2 keep the current mode.
            gameModes.transform.GetChild(curSelectedMode).GetComponent<Image>().enabled = false;

            switch (curSelectedIndexMap)
            {
                case 0:
                    curSelectedMode = 1;
                    break;
                case 1:
                    curSelectedMode = 2;
                    break;
                case 2:
                    curSelectedMode = 0;
                    break;
            }

            gameModes.transform.GetChild(curSelectedMode).GetComponent<Image>().enabled = true;

            // This label replaces the one set by OnClickedSelectMode, so mode 0 ends up reading
            // "Solo Deathmatch".
            if (curSelectedMode == 1)
            {
                lbMode.text = "Team Deathmatch";
            }
            else if (curSelectedMode == 2)
            {
                lbMode.text = "Capture The Flag";
            }
            else if (curSelectedMode == 0)
            {
                lbMode.text = "Solo Deathmatch";
            }

        }
    }

    public void OnClickedCreateRoom()
    {
        if (onCreatingRoom)
        {
            return;
        }

        ISFSObject param = new SFSObject();
        param.PutInt("TypeRoom", curSelectedMode);
        param.PutInt("MapId", curSelectedIndexMap);
        param.PutInt("car_chosen", CarListComp.selectedIdxCar);
        param.PutInt("support_skill", SkillListComp.idSkillChosen);

        // A blank or whitespace-only password adds no Pass key.
        if (inputPass.text.Trim() != string.Empty)
        {
            param.PutUtfString("Pass", inputPass.text.Trim());
        }

        ExtensionRequest request = new ExtensionRequest("createCustomRoom", param);

        // The busy flag is set only when the request is actually sent; without a connection an
        // error shows and the button stays usable.
        if (OverloadSFS.Instance.SFS != null)
        {
            onCreatingRoom = true;
            OverloadSFS.Instance.SFS.Send(request);
        }
        else
        {
            OverloadSFS.Instance.ShowNetworkError(string.Empty);
        }
    }

    public void OnClickedSelectMode(int mode)
    {
        gameModes.transform.GetChild(curSelectedMode).GetComponent<Image>().enabled = false;

        curSelectedMode = mode;

        gameModes.transform.GetChild(curSelectedMode).GetComponent<Image>().enabled = true;

        // Each mode presets the map index one step before its paired map: mode 0 sets 1 and steps
        // to map 2, mode 1 sets -1 to reach map 0, and mode 2 sets 0 to reach map 1.
        if (mode == 0)
        {
            lbMode.text = "Deathmatch";
            curSelectedIndexMap = 1;
            OnClickedSelectMap(1);
        }
        else if (mode == 1)
        {
            lbMode.text = "Team Deathmatch";
            curSelectedIndexMap = -1;
            OnClickedSelectMap(1);
        }
        else if (mode == 2)
        {
            lbMode.text = "Capture The Flag";
            curSelectedIndexMap = 0;
            OnClickedSelectMap(1);
        }
    }

    public void OnClickedExit()
    {
        this.gameObject.SetActive(false);
    }
}
