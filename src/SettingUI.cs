/*
 * Settings panel with ON/OFF toggles for music, sound effects and the crosshair. Each click
 * changes the stored setting and then redraws that button's label and sprite from the stored
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingUI : MonoBehaviour {
	public Sprite SpriteOn;
	public Sprite SpriteOff;
	public Text TextButtonMusic;
	public Text TextButtonSound;
	public Text TextButtonCrosshair;
	public Button ButtonMusic;
	public Button ButtonSound;
	public Button ButtonCrosshair;

	// Use this for initialization
	void Start () { 
		SetTextMusic ();
		SetTextSound ();
		SetTextCrosshair ();
	}

	public void OnButtonMusicClicked() {
		CustomMusicController.instance.ToggleMuteMusic ();
		SetTextMusic ();
	}

	public void OnButtonSoundClicked() {
		CustomMusicController.instance.ToggleMuteSFX ();
		SetTextSound ();
	}

	/// <summary>
	/// Reads the current value, inverts it and saves it; the read also creates the key as on if it
	/// was missing.
	/// </summary>
	public void OnButtonShowCrosshairClicked() {
		bool isShowCrosshair = CustomSetting.LoadShowCrosshair ();
		isShowCrosshair = !isShowCrosshair;
		CustomSetting.SaveShowCrosshair (isShowCrosshair);
		SetTextCrosshair ();
	}

	public void SetTextMusic() {
		SetTextButton (ButtonMusic, TextButtonMusic , CustomMusicController.MuteMusic);
	}

	public void SetTextSound() {
		SetTextButton (ButtonSound, TextButtonSound, CustomMusicController.MuteSFX);
	}

	public void SetTextCrosshair() {
		SetTextButton (ButtonCrosshair, TextButtonCrosshair, !CustomSetting.LoadShowCrosshair ());
	}

	/// <summary>
	/// isOff picks the OFF label and SpriteOff; true means muted or hidden.
	/// </summary>
	public void SetTextButton(Button button, Text text, bool isOff) {
		string label = isOff ? "OFF" : "ON";
		button.image.sprite = isOff ? SpriteOff : SpriteOn ;
		text.text = label;
	}
}
