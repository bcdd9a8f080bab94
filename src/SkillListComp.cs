/*
 * Builds one selectable entry per configured support skill under skillContent when the component
 * starts. Each entry gets its icon, id, name and description, and a shared description label. The
 * entry whose list position equals idSkillChosen starts highlighted and becomes prevSkillName. The
 * other entries start at 0.75 scale and half alpha. The static prevSkillName and idSkillChosen are
 * the shared state that SkillItemComp reads and updates on each click.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using System.Collections.Generic;

public class SkillListComp : MonoBehaviour
{

    public GameObject skillPrefab;
    public GameObject skillContent;
 
    public Text lbDescription;

    public static string prevSkillName;
    public static int idSkillChosen;
    
    void Start()
    {
        List<ConfigSupportSkillRecord> skillList = SGConfigManager.configSupportSkill.GetAllSkills();
        for (int i = 0; i < skillList.Count; i++)
        {
            var obj = SGGameObjectUtils.LoadGameObject(skillContent.transform, skillPrefab);
            if (obj.GetComponent<SkillItemComp>() != null)
            {
                SkillItemComp item = obj.GetComponent<SkillItemComp>();
                item.icon.sprite = SpriteRepository.GetSupportSkillSprite(skillList[i].iconName);
                item.skillId = skillList[i].id;
                item.idxSkill = i;
                // The GameObject name is set to the skill name because SkillItemComp finds the
                // previously selected entry by this name.
                item.name = skillList[i].name;
                item.description = skillList[i].description;
                item.skillName = skillList[i].name;
                item.refDescription = lbDescription;
                item.gameObject.SetActive(true);
                // idSkillChosen is compared with the list index i here, while SkillItemComp stores
                // a skill id in it. If no index matches, prevSkillName keeps its earlier value.
                if (i == idSkillChosen)
                {
                    // Select default skill
                    prevSkillName = item.name;
                    item.refDescription.text = skillList[i].description;
                    item.selectedIcon.SetActive(true);
                    item.refImgSelectedSkill.sprite = item.icon.sprite;
                    item.refSkillName.text = skillList[i].name;
                    item.transform.localScale = Vector3.one;
                }
                else
                {
                    item.transform.localScale = new Vector3(0.75f, 0.75f, 1);
                    item.icon.color = new Color(1, 1, 1, 0.5f);
                    item.border.color = new Color(1, 1, 1, 0.5f);
                }
            }
        }
    }

    public void OnClickedClose()
    {
        gameObject.SetActive(false);
    }
}
