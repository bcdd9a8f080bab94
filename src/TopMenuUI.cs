/*
 * Intercepts top-menu changes. If the chip or skill panel is open with unapplied changes, it asks
 * whether to save before switching; otherwise it switches at once. The handler subscribes through
 * the static MenuChanged action.
 */
using UnityEngine;
using System;

public class TopMenuUI : MonoBehaviour
{
	public ChipListUI chipMenuUI;
	public SkillTreeUI skillUI;

    public static Action<int> MenuChanged;

	void Start () 
    {
        // Removing before adding keeps this handler from being subscribed twice to the static
        // action.
        RemoveListeners();
        AddListeners();
    }

    void OnDestroy ()
    {    
	    RemoveListeners();
    }

    void AddListeners()
    {
        MenuChanged += OnMenuChanged;
    }

    void RemoveListeners()
    {
        MenuChanged -= OnMenuChanged;
    }

	public void OnMenuChanged(int menuIndex) {
		if(chipMenuUI.gameObject.activeInHierarchy && chipMenuUI.ButtonApply.interactable) {
			UIManager.ShowMessage("Do you want to save your changes?", "Equip Chip", MessageBox.Buttons.YesNo, delegate(MessageBox.DialogResult callback) {
				if (callback == MessageBox.DialogResult.Yes) {
					chipMenuUI.OnClickedActionButton("Apply");
				}

				CustomButtonToggleUI.MenuChanged(menuIndex);
				return true;
			});
		} else if(skillUI.gameObject.activeInHierarchy && skillUI.ButtonApply.interactable) {
			UIManager.ShowMessage("Do you want to save your changes?", "Skill", MessageBox.Buttons.YesNo, delegate(MessageBox.DialogResult callback) {
				if (callback == MessageBox.DialogResult.Yes) {
					skillUI.OnButtonApplyClicked();
				}

				// Declining in the skill panel discards the edits: it resets, reloads the learned
				// skills for the current page, and disables Apply and Add.
				if (callback == MessageBox.DialogResult.No) {
					skillUI.ResetSkill();
					skillUI.GetLearnedSkillData(skillUI.PageList.tableID);
					skillUI.ButtonApply.interactable = false;
					skillUI.ButtonAdd.interactable = false;
				}
				CustomButtonToggleUI.MenuChanged(menuIndex);
				return true;
			});
		} else {
        	CustomButtonToggleUI.MenuChanged(menuIndex);
		}
    }

}
