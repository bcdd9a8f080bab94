/*
 * Shows the local player's HP and guard bars, kill, death and assist counts, avatar, hit-direction
 * animations and a low-HP warning. SetHP stores the target HP and fills the bar at once. Update
 * eases the HP number toward the target each frame and colours it by the share left. The number
 * stays static until a SetHP call with current equal to max seeds the easing.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerInfoUI : MonoBehaviour {
    public Image bloodBar;
    public Image guardBar;
    public GameObject hitArrow;
    public GameObject hitBroken;
    public TextMeshProUGUI lbHP;
    public TextMeshProUGUI numKilled;
    public TextMeshProUGUI numDead;
    public TextMeshProUGUI numAssist;
    public Image avatar;
    public Image teamBGAvatar;
    public GameObject redWarning;
    private Image[] listHP;
    private Image[] listGuard;
    private float maxHP;
    private float currentHP = 0;
    /// <summary>
    /// Displayed HP; -1 means not yet seeded, which keeps Update off the label.
    /// </summary>
    private float smoothHP = -1;
    
    private StringBuilder sb = new StringBuilder();

    void Awake() {
        // Caches each bar's child images with zero fill.
        listHP = new Image[bloodBar.transform.childCount];
        for(int i = 0; i < bloodBar.transform.childCount; i++) {
            listHP[i] = bloodBar.transform.GetChild(i).GetComponent<Image>();
            listHP[i].fillAmount = 0;
        }

        listGuard = new Image[guardBar.transform.childCount];
        for(int i = 0; i < guardBar.transform.childCount; i++) {
            listGuard[i] = guardBar.transform.GetChild(i).GetComponent<Image>();
            listGuard[i].fillAmount = 0;
        }

        // Practice or no-mode games hide the assist counter's parent; other modes show the
        // counter.
        if(MainGameObserver.gameMode == GameMode.Practice || MainGameObserver.gameMode == GameMode.None) {
            numAssist.transform.parent.gameObject.SetActive(false);
        } else {
            numAssist.gameObject.SetActive(true);
        }
    }

    void Update() {
        // Each frame closes 40% of the gap: easing from 100 toward 50 reads 80, then 68, then 61.
        if((smoothHP != currentHP) && smoothHP >= 0) {
            smoothHP = Mathf.Lerp(smoothHP, currentHP, 0.4f);
            int _hp = Mathf.RoundToInt(smoothHP);
            float _procentColor = ((float)_hp) / maxHP;

            // Below 20% of max the text is red, below 40% yellow, and white otherwise; 60 of 200
            // is 0.3, so yellow. Each colour string carries the tag's closing bracket.
            string color_HP = _procentColor < 0.2f ? "#FF0000>" : _procentColor < 0.4f ? "#FFFF00>" : "#FFFFFF>";

            sb.Length = 0;
            sb.Append("<color=");
            sb.Append(color_HP);
            sb.Append(_hp.ToString());
            sb.Append("/<size=32>");
            sb.Append(maxHP.ToString());
            sb.Append("</size></color>");
            lbHP.text = sb.ToString();
        }
    }

    public void SetHP(float _currentHP, float _maxHP) {
        // Only the first call made with full HP seeds smoothHP and writes the label directly;
        // later calls just set Update's target.
        if(smoothHP < 0 && _currentHP == _maxHP) {
            smoothHP = _maxHP;
            sb.Length = 0;
            sb.Append("<color=#FFFFFF>");
            sb.Append(_currentHP.ToString());
            sb.Append("/<size=32>");
            sb.Append(_maxHP.ToString());
            sb.Append("</size></color>");
            lbHP.text = sb.ToString();
        }
        currentHP = _currentHP;
        maxHP = _maxHP;
        
        float percentHP = _currentHP / _maxHP;
        bloodBar.fillAmount = percentHP;
        // The warning shows only strictly between 0% and 25%, so it hides again at zero HP.
        if(percentHP < 0.25f && percentHP > 0) {
            if(!redWarning.activeSelf) {
                redWarning.SetActive(true);
            }
        } else if(redWarning.activeSelf) {
            redWarning.SetActive(false);
        }
    }

    public void SetGuard(float _guard) {
        // Guard is scaled against 1000 and clamped, so 250 fills a quarter; a zero leaves the
        // bar's active state unchanged.
        float value = Mathf.Clamp01(_guard / 1000f);
        if(value > 0) {
            guardBar.gameObject.SetActive(true);
        }
        guardBar.fillAmount = value;
    }


    public void SetKillNumber(ushort number) {
        numKilled.text = number.ToString() + string.Empty;
    }

    public void SetDeadNumber(ushort number) {
        numDead.text = number.ToString() + string.Empty;
    }

    public void SetAssistNumber(ushort number) {
        numAssist.text = number.ToString() + string.Empty;
    }

    /// <summary> Trả về tên avatar theo ID nhân vật</summary>
    public string SetAvatarByIdInfo(int id) {
        // On an unknown id the error is logged and an empty string returned, leaving the avatar
        // unchanged.
        ConfigCharacterRecord cha = SGConfigManager.configCharacter.GetStatByID(id);
        if(cha != null) {
            avatar.sprite = SpriteRepository.GetCharacterSprite(cha.characterIcon);
            avatar.gameObject.SetActive(true);
            return cha.characterIcon;
        } else {
            Debug.LogError("Error get avatar ne, id = " + id);
        }

        return string.Empty;
    }

    public void SetDamageDirection(int idx, bool isBroken = false) {

        // idx picks a child of the hit object; its animator is enabled and the state restarted
        // from time 0, so repeat hits replay.
        if(isBroken) {
            hitBroken.transform.GetChild(idx).GetComponent<Animator>().enabled = true;
            hitBroken.transform.GetChild(idx).GetComponent<Animator>().Play("HitBroken", -1, 0);
        } else {
            hitArrow.transform.GetChild(idx).GetComponent<Animator>().enabled = true;
            hitArrow.transform.GetChild(idx).GetComponent<Animator>().Play("HitArrow", -1, 0);
        }
    }

    public void ResetDamageDirection() {
        // Expects four children under each hit object.
        for(int i = 0;i < 4; i++) {
            hitArrow.transform.GetChild(i).GetComponent<Animator>().Stop();
            hitBroken.transform.GetChild(i).GetComponent<Animator>().Stop();
        }
    }
}
