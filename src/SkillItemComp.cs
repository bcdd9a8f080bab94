/*
 * Handles a click on one support-skill entry. The entry that was selected before is found among
 * its siblings by the name stored in SkillListComp.prevSkillName and set back to its smaller,
 * half-transparent look. The clicked entry is then stored as the new selection. If the player is
 * in a room that holds a listPlayerInRoom variable, the choice is sent to the server as a user
 * variable. Finally the clicked entry is highlighted, and the shared description, icon and name
 * labels are filled from it.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using System.Collections.Generic;

public class SkillItemComp : MonoBehaviour
{
    public Image icon;
    public Image refImgSelectedSkill;
    public Image border;

    public GameObject selectedIcon;

    public Text refSkillName;

    [HideInInspector]
    public Text refDescription;
    [HideInInspector]
    public string skillName;
    [HideInInspector]
    public string description;
    [HideInInspector]
    public int skillId;
    [HideInInspector]
    public int idxSkill;

    public void OnClickedItem()
    {
        if (SkillListComp.prevSkillName == name)
            return;

        // The lookup is by GameObject name, which SkillListComp sets to the skill name, so this
        // depends on sibling entries having distinct names.
        Transform preSkill = transform.parent.FindChild(SkillListComp.prevSkillName);
        preSkill.GetComponent<SkillItemComp>().selectedIcon.SetActive(false);
        preSkill.localScale = new Vector3(0.75f, 0.75f, 1);
        preSkill.GetComponent<SkillItemComp>().icon.color = new Color(1, 1, 1, 0.5f);
        preSkill.GetComponent<SkillItemComp>().border.color = new Color(1, 1, 1, 0.5f);

        SkillListComp.prevSkillName = name;
        SkillListComp.idSkillChosen = skillId;

        // The user variable is sent only while connected and only when the last joined room has
        // listPlayerInRoom; otherwise the selection stays local in the static fields.
        if (OverloadSFS.Instance != null && OverloadSFS.Instance.SFS.IsConnected)
        {
            Room room = OverloadSFS.Instance.SFS.LastJoinedRoom;
            if (room.ContainsVariable("listPlayerInRoom"))
            {
                List<UserVariable> data = new List<UserVariable>();

                data.Add(new SFSUserVariable("support_skill", skillId));
                OverloadSFS.Instance.SFS.Send(new SetUserVariablesRequest(data));
            }
        }

        refDescription.text = description;
        selectedIcon.SetActive(true);
        transform.localScale = Vector3.one;
        refImgSelectedSkill.sprite = icon.sprite;
        refSkillName.text = skillName;
        icon.color = Color.white;
        border.color = Color.white;
    }
}
