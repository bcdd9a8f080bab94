/*
 * Shows one skill's level and selection state, driven by its SkillData callbacks and a Toggle;
 * turning the toggle on raises OnSkillSelect with this item.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class SkillItemUI : MonoBehaviour
{
    public System.Action<SkillItemUI> OnSkillSelect;

	public SkillData skillData;
	public Image ImgBorder;
	public Image ImgSkillIcon;
	public Text skillLevel;
    public Toggle toggle;

	void Awake()
	{
		// Removing before adding keeps a single subscription if Awake runs again.
		skillData.OnSkillLevelChanged -= OnSkillLevelChanged;
		skillData.OnSkillLevelChanged += OnSkillLevelChanged;

		skillData.OnSkillReset -= OnSkillReset;
		skillData.OnSkillReset += OnSkillReset;

		toggle.onValueChanged.RemoveListener(SelectSkill);
		toggle.onValueChanged.AddListener(SelectSkill);
	}

	public void OnSkillReset()
	{
		// ResetSkill has already set level 0, so this fires OnSkillLevelChanged a second time.
		skillData.SkillLevel = 0;
	}

	public void OnSkillLevelChanged(int level)
	{
		skillLevel.gameObject.SetActive(level > 0);
		skillLevel.text = level.ToString();
		if (level == 0) {
			ImgSkillIcon.color = Color.white;
		}
	}

	public void SelectSkill(bool isOn)
	{
		// The border shows only while the toggle is off.
		ImgBorder.gameObject.SetActive(!isOn);
		if (isOn && OnSkillSelect != null)
        {
            OnSkillSelect(this);
        }
        CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_tap_button_general",0, CustomMusicController.VOLUME_SFX);
    }

	public void SetButtonActive(bool isActive)
	{
		float alpha = 1;

		if (isActive)
		{
			alpha = 1f; 
		}
		else
		{
			alpha = 0.5f;		
		}

		SetImageAlpha(ImgSkillIcon, alpha);
		SetImageAlpha(ImgBorder, alpha);
	}

	public Color SetImageAlpha(Image image, float alpha)
	{
		float col = 0.29411766f;
		Color temp = new Color(col, col, col, 0.5f);
		// An alpha of 0.5 or less gives a fixed dark grey at half alpha. Above that, a level 0
		// skill gets a lighter grey, while any other skill keeps its current tint with the new
		// alpha.
		if (alpha > 0.5f)
		{
			if (skillData.SkillLevel == 0)
			{
				col = 0.6862745f;
				temp = new Color(col, col, col, alpha);
			}
			else
			{
				temp = image.color;
				temp.a = alpha;
			}
		}
		image.color = temp;
		return temp;
	}
}
