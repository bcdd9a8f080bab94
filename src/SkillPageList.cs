/*
 * Shows one skill-page slot per page the local player owns and lets the player buy the next one. A
 * purchase reveals the first hidden slot only after the server confirms it. SetPageState recolors
 * a slot label to mark the open page. Page id N always lives at skillPageList[N - 1].
 */
using System;
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;
using UnityEngine.UI;

public class SkillPageList : MonoBehaviour
{
    public GameObject ButtonAddPage;

    public SkillTreeUI skillTreeUi;

    /// <summary>
    /// Indexed by SetPageState: element 0 colors an inactive page label, element 1 the active one.
    /// </summary>
    public Color[] stateColors;

    public System.Collections.Generic.List<SkillPage> skillPageList;

    /// <summary>
    /// 1-based id of the open page; SkillTreeUI reads it and updates it when switching pages.
    /// </summary>
    public int tableID = 1;

    void OnEnable()
    {
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            int playerLearnSkillCount = SGPlayersManager.Instance.PlayerMe.ListPlayerSkills.Count;
            
            // Owned pages are taken to be the first slots, so with 2 owned pages slots 0 and 1 are
            // shown.
            for (int i = 0; i < playerLearnSkillCount; i++)
            {
                skillPageList[i].gameObject.SetActive(true);
            }
        
            // The add button's container stays visible only while some slot is still unowned.
            ButtonAddPage.transform.parent.gameObject.SetActive(playerLearnSkillCount < skillPageList.Count);
        }
    }

    public void AddNewPage()
    {
        //Check page null => true/false:Add new page
        var skillPageNull = true;
        for (int i = 0; i < skillPageList.Count; i++)
        {
            if (!skillPageList[i].gameObject.activeInHierarchy)
            {
                skillPageNull = false;
                
                // Slot index i maps to page id i + 1; the slot is only shown after a successful
                // response.
                var id = i + 1;

                //Request buy skill page
                OverloadSFS.Instance.Request<BuySkillPageResponse>(new BuySkillPageRequest(id), (res, state, unit) =>
                {
                    if (state == SGSFRequestUnit.State.Completed)
                    {
                        if (res.ErrorCode == SGSFErrorCode.SUCCESS)
                        {
                            //Set Gem
                            SGPlayersManager.Instance.PlayerMe.Property.Gem = res.newGem;
                            // Registers the bought page with an empty skill string, which
                            // ReadSkillLevelFromString parses as no skills.
                            SGPlayersManager.Instance.PlayerMe.ListPlayerSkills[res.tableID] = string.Empty;

                            //Set Page
                            skillPageList[res.tableID - 1].gameObject.SetActive(true);
                        }
                        else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
                        {
                            UIManager.ShowMessage($"Not enough gem!", "Error");
                        }
                        else
                        {
                            UIManager.ShowMessage($"Network error! Error code: {res.ErrorCode}");
                        }
                    }
                });
                // One page is bought per click.
                break;
            }
        }

        //If page full => Set active false
        ButtonAddPage.transform.parent.gameObject.SetActive(!skillPageNull);
    }
    
    public void SetPageState(int id, bool isActive)
    {
        int index = isActive ? 1 : 0;
        skillPageList[id - 1].TextPageID.color = stateColors[index];
    }
}
