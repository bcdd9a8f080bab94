/*
 * Drives the in-match HUD. It turns joystick or keyboard input into the shared static h and v
 * movement values and runs the hold-forward auto-move timer. It forwards fire and skill presses to
 * the player's controller. It also shows cooldown fills, skill lockout overlays, a
 * capture-progress slider and edge-of-screen indicators for other cars. The player object is
 * looked up by its "Player" tag when first needed and cached in playerGO, while capture events
 * arrive through static CaptureThePoint events that Start subscribes to and OnDestroy detaches.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MainUI : ManualSingletonMono<MainUI> {

    /// <summary>
    /// Cached in Start; Update reads the keyboard axes only when this is a Windows or macOS editor
    /// or player build.
    /// </summary>
    RuntimePlatform runtimePlatform;

    /// <summary>
    /// Shared movement input: -1, 0 or 1 from the buttons or joystick, or any axis value in [-1, 1]
    /// on desktop.
    /// </summary>
    public static float h, v;

    [HideInInspector]
    public float curTimeAutoMove = 0;

    /// <summary>
    /// Seconds of continuous forward input needed before autoMove turns on.
    /// </summary>
    public float timeSwitchAutoMove = 2f;

    [HideInInspector]
    public bool autoMove = false;

    public UnityEngine.UI.Image imgDisableSpecialSkill;

    public UnityEngine.UI.Image imgCooldownStackSpecialSkill;

    public UnityEngine.UI.Image tickCooldownStackSpecialSkill;

    public UnityEngine.UI.Image cooldownSupportSkill;

    /// <summary>
    /// Start, DisableSkillUI and InvokeEnableSkill index slots 0 to 2 directly, so this needs at
    /// least three entries.
    /// </summary>
    public UnityEngine.UI.Image[] coolDownItems = new UnityEngine.UI.Image[3];

    public UnityEngine.UI.Image upImg;

    public UnityEngine.UI.Image downImg;

    public UnityEngine.UI.Image leftImg;

    public UnityEngine.UI.Image rightImg;

    public TMPro.TextMeshProUGUI lbTime;

    public TMPro.TextMeshProUGUI lbCooldownSpecialSkill;

    public TMPro.TextMeshProUGUI lbCurrentStackSpecialSkill;

    public CustomAutoSlide Slider_Capture;

    [HideInInspector]
    public bool isFirstPlayerSpawn = true;

    /// <summary>
    /// True while the component is disabled; the move, fire and support-skill methods return early
    /// while it is set.
    /// </summary>
    private bool isDisableControl;

    private GameObject playerGO;

    public GameObject hudMainGame;

    public CNAbstractController joystick;

    [HideInInspector]
    public float playerCurTimeCooldown = 1f;
    [HideInInspector]
    public byte playerCurStack;

    /// <summary>
    /// The "disable" overlays found in Start, shown by DisableSkillUI over the special skill and
    /// the three item slots.
    /// </summary>
    private Transform disableSpecialSkillObj;
    private Transform disableSlot1;
    private Transform disableSlot2;
    private Transform disableSlot3;

    /// <summary>
    /// Set in Start; when true, LateUpdate takes its targets from SpawnManager instead of the
    /// networked player list.
    /// </summary>
    public static bool isPractice = false;

    #region INDICATOR
    /// <summary>
    /// The car's index in the enemy list or player list picks the image, so this must be at least
    /// as long as those lists.
    /// </summary>
    [Header("Indicator")]
    #region UI COMPONENT
    //indicator UI
    public Image[] indicator;
    #endregion
    /// <summary>
    /// Applied when an indicator is activated, chosen by whether the target is tagged "Enemy".
    /// </summary>
    public Color enemyColor;
    public Color allyColor;
    #endregion

    void Start() {
        runtimePlatform = Application.platform;

        isPractice = false;
        // Without an object tagged "Unet", the match is treated as offline practice.
        if(GameObject.FindGameObjectWithTag("Unet") == null) {
            isPractice = true;
        }

        // The special-skill overlay is a sibling of its cooldown image, while each item overlay
        // hangs under the cooldown image's grandparent.
        disableSpecialSkillObj = imgDisableSpecialSkill.transform.parent.FindChild("disable");

        disableSlot1 = coolDownItems[0].transform.parent.parent.FindChild("disable");
        disableSlot2 = coolDownItems[1].transform.parent.parent.FindChild("disable");
        disableSlot3 = coolDownItems[2].transform.parent.parent.FindChild("disable");

        playerGO = null;

        if(joystick != null) {
            // Snaps each stick axis to -1, 0 or 1, with a wider dead zone horizontally: (0.5, 0.5)
            // gives h = 0 and v = 1, and (0.7, 0.2) gives h = 1 and v = 0.
            joystick.ControllerMovedEvent += (posJoystick, cnControl) => {
                float newH = posJoystick.x;
                float newV = posJoystick.y;
                if(newH > 0.65f) {
                    newH = 1.0f;
                } else if(newH < -0.65f) {
                    newH = -1.0f;
                } else {
                    newH = 0;
                }

                if(newV > 0.35f) {
                    newV = 1.0f;
                } else if(newV < -0.35f) {
                    newV = -1.0f;
                } else {
                    newV = 0;
                }

                // Going through the move methods lights the arrows and honours the
                // disabled-control check; a zero sets h or v without dimming anything.
                OnMoveHorizontal((int)newH);
                OnMoveVertical((int)newV);
            };
            // Clears both axes directly, bypassing the stop methods, so the arrow images keep
            // their last tint.
            joystick.FingerLiftedEvent += (obj) => {
                h = 0; v = 0;
            };
        }
        // Removing first leaves this instance subscribed once, even if it was already attached to
        // the static events.
        RemoveCaptureListeners();
        AddCaptureListeners();
    }

    void AddCaptureListeners()
        {
            CaptureThePoint.OnStartCapture += OnStartCapture;
            CaptureThePoint.OnTogglePauseCapture += OnTogglePauseCapture;
            CaptureThePoint.OnNeutralCapture += OnNeutralCapture;
            CaptureThePoint.OnStopCapture += OnStopCapture;
        }

        void RemoveCaptureListeners()
        {
            CaptureThePoint.OnStartCapture -= OnStartCapture;
            CaptureThePoint.OnTogglePauseCapture -= OnTogglePauseCapture;
            CaptureThePoint.OnNeutralCapture -= OnNeutralCapture;
            CaptureThePoint.OnStopCapture -= OnStopCapture;
        }

        void OnStartCapture(Team team)
        {
            // The team is passed to the slider as its integer value.
            Slider_Capture.CaptureProgress((int) team);
        }

        void OnTogglePauseCapture(Team team)
        {
            // The team is ignored; only the slider's pause state flips.
            Slider_Capture.TogglePauseProgress();
        }

        void OnNeutralCapture(Team team)
        {
            Slider_Capture.NeutralProgress((int) team);
        }

        void OnStopCapture(Team team)
        {
            Slider_Capture.StopProgress();
        }

    void Update() {

        // On desktop the keyboard axes overwrite h and v every frame, replacing anything the
        // joystick or buttons set.
        if(runtimePlatform == RuntimePlatform.WindowsEditor || runtimePlatform == RuntimePlatform.WindowsPlayer || runtimePlatform == RuntimePlatform.OSXEditor || runtimePlatform == RuntimePlatform.OSXPlayer) {
            h = Input.GetAxis("Horizontal");
            v = Input.GetAxis("Vertical");
        }

        // With the default switch time of 2, forward must be held for about two seconds of frames
        // before auto-move engages and the up arrow lights.
        if(v > 0) {
            curTimeAutoMove += Time.deltaTime;

            if(curTimeAutoMove >= timeSwitchAutoMove) {
                autoMove = true;
                upImg.color = Color.white;
            }
        } else {
            // Releasing forward restarts the timer but leaves autoMove on; backing up also turns
            // it off.
            curTimeAutoMove = 0;
            if(v < 0) {
                MainUI.Instance.autoMove = false;
            }
        }
    }

    void LateUpdate() {
        // Indicators are drawn only once a player exists; until then the tag lookup is retried
        // every frame.
        if(playerGO != null) {
            #region INDICATOR

            // Every indicator is hidden first, so only targets handled this frame reappear; their
            // positions are kept for easing.
            for(int i = 0; i < indicator.Length; i++) {
                if(indicator[i].gameObject.activeSelf) {
                    indicator[i].gameObject.SetActive(false);
                }
            }

            if(isPractice) {
                if(SpawnManager.instance != null) {
                    // Practice marks only cars tagged "Enemy", and the car's list index is its
                    // indicator slot.
                    for(int i = 0; i < SpawnManager.instance.listEnemyInScene.Count; i++) {
                        //check enemy
                        if(SpawnManager.instance.listEnemyInScene[i].CompareTag("Enemy")) {
                            MoveIndicatorToObject(SpawnManager.instance.listEnemyInScene[i].carProps, i, enemyColor);
                        }
                    }
                }
            } else {
                // In network mode each entry with a controller gets an indicator, tinted by its
                // tag.
                for(int i = 0; i < SGPlayersManager.Instance.unetPlayers.Count; i++) {
                    PlayerControllerNetwork carCheck = SGPlayersManager.Instance.unetPlayers.ElementAt(i).Value.pNet;
                    if(carCheck != null) {
                        if(carCheck.CompareTag("Enemy")) {
                            MoveIndicatorToObject(SGPlayersManager.Instance.unetPlayers.ElementAt(i).Value.pNet.carProps, i, enemyColor);
                        } else {
                            MoveIndicatorToObject(SGPlayersManager.Instance.unetPlayers.ElementAt(i).Value.pNet.carProps, i, allyColor);

                        }
                    }
                }
            }
            #endregion
        } else {
            playerGO = GameObject.FindGameObjectWithTag("Player");
        }

    }

    void OnEnable() {
        isDisableControl = false;
    }

    /// <summary>
    /// While disabled, move, fire and skill calls do nothing until OnEnable clears the flag.
    /// </summary>
    void OnDisable() {
        isDisableControl = true;
    }

    void OnDestroy() {
        // Detaches from the static capture events so they stop calling this destroyed instance.
        RemoveCaptureListeners(); 
    }

    /// <summary>
    /// The fill is clamped to [0, 1], and the image hides at exactly 0 and shows above it. A slot
    /// past the array end, such as 3 with three slots, is ignored.
    /// </summary>
    public void MakeCooldownItem(int idxSlot, float value) {
        if(coolDownItems != null && idxSlot < coolDownItems.Length) {
            if(coolDownItems[idxSlot] != null) {
                coolDownItems[idxSlot].fillAmount = Mathf.Clamp(value, 0, 1);
                if(coolDownItems[idxSlot].fillAmount == 0 && coolDownItems[idxSlot].gameObject.activeSelf) {
                    coolDownItems[idxSlot].gameObject.SetActive(false);
                } else if(coolDownItems[idxSlot].fillAmount > 0 && !coolDownItems[idxSlot].gameObject.activeSelf) {
                    coolDownItems[idxSlot].gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Zeros and hides the fill of each slot, without null checks.
    /// </summary>
    public void ResetAllCooldownItem() {
        for (int i = 0; i < coolDownItems.Length; i++) {

            coolDownItems[i].fillAmount = 0;
            coolDownItems[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Follows the same clamp-and-toggle rule as MakeCooldownItem, for the single support-skill
    /// image.
    /// </summary>
    public void MakeCooldownSupportSkill(float value) {
        if(cooldownSupportSkill != null) {
            cooldownSupportSkill.fillAmount = Mathf.Clamp(value, 0, 1);
            if(cooldownSupportSkill.fillAmount == 0 && cooldownSupportSkill.gameObject.activeSelf) {
                cooldownSupportSkill.gameObject.SetActive(false);
            } else if(cooldownSupportSkill.fillAmount != 0 && !cooldownSupportSkill.gameObject.activeSelf) {
                cooldownSupportSkill.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Finds the player if needed, then calls the networked controller when a network session is
    /// active and the local PlayerController otherwise. Without a player, the press is dropped.
    /// </summary>
    public void DoFireSpecialGun() {
        if(isDisableControl) {
            return;
        } else {
            if(playerGO == null) {
                playerGO = GameObject.FindGameObjectWithTag("Player");
            }
        }

        if(playerGO != null) {
            if(NetworkManager.singleton != null && NetworkManager.singleton.isNetworkActive) {
                playerGO.GetComponent<PlayerControllerNetwork>().FireSpecialGun();
            } else {
                if(playerGO.GetComponent<PlayerController>() != null) {
                    playerGO.GetComponent<PlayerController>().FireSpecialGun();
                }
            }
        }
    }

    /// <summary>
    /// Routes like DoFireSpecialGun; the slot index is narrowed to a byte for the controller call.
    /// </summary>
    public void DoFireWeaponItem(int idxWeapon) {
        if(isDisableControl) {
            return;
        } else {
            if(playerGO == null) {
                playerGO = GameObject.FindGameObjectWithTag("Player");
            }
        }

        if(playerGO != null) {
            if(NetworkManager.singleton != null && NetworkManager.singleton.isNetworkActive) {
                playerGO.GetComponent<PlayerControllerNetwork>().FireWeaponItem((byte)idxWeapon);
            } else {
                if(playerGO.GetComponent<PlayerController>() != null) {
                    playerGO.GetComponent<PlayerController>().FireWeaponItem((byte)idxWeapon);
                }
            }
        }
    }

    /// <summary>
    /// The icon is the "icon" child of the cooldown image's parent, set to opaque white so the
    /// sprite shows untinted.
    /// </summary>
    public void AddSupportSkillImage(Sprite skillSprite) {
        Transform parent = cooldownSupportSkill.transform.parent;
        if(parent != null) {
            Image _imageholder = parent.FindChild("icon").GetComponent<Image>();
            _imageholder.sprite = skillSprite;
            _imageholder.color = new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Routes like DoFireSpecialGun, calling UseActiveSkill.
    /// </summary>
    public void UseSupportSkill() {
        if(isDisableControl) {
            return;
        }

        if(playerGO == null) {
            playerGO = GameObject.FindGameObjectWithTag("Player");
        }

        if(playerGO != null) {
            if(NetworkManager.singleton != null && NetworkManager.singleton.isNetworkActive) {
                playerGO.GetComponent<PlayerControllerNetwork>().UseActiveSkill();
            } else {
                if(playerGO.GetComponent<PlayerController>() != null) {
                    playerGO.GetComponent<PlayerController>().UseActiveSkill();
                }
            }
        }
    }

    /// <summary>
    /// Disabling shows the overlays and turns off raycastTarget on each slot's button image so taps
    /// stop reaching it, then schedules InvokeEnableSkill.
    /// </summary>
    public void DisableSkillUI(bool disable) {
        if(disable) {
            disableSpecialSkillObj.gameObject.SetActive(true);
            disableSlot1.gameObject.SetActive(true);
            coolDownItems[0].transform.parent.GetComponent<Image>().raycastTarget = false;
            disableSlot2.gameObject.SetActive(true);
            coolDownItems[1].transform.parent.GetComponent<Image>().raycastTarget = false;
            disableSlot3.gameObject.SetActive(true);
            coolDownItems[2].transform.parent.GetComponent<Image>().raycastTarget = false;

            // Cancelling first restarts the window: a second call at 0.8 s keeps the skills locked
            // until 1.8 s.
            CancelInvoke("InvokeEnableSkill");
            Invoke("InvokeEnableSkill", 1.0f);
        } else {
            disableSpecialSkillObj.gameObject.SetActive(false);

            disableSlot1.gameObject.SetActive(false);
            coolDownItems[0].transform.parent.GetComponent<Image>().raycastTarget = true;
            disableSlot2.gameObject.SetActive(false);
            coolDownItems[1].transform.parent.GetComponent<Image>().raycastTarget = true;
            disableSlot3.gameObject.SetActive(false);
            coolDownItems[2].transform.parent.GetComponent<Image>().raycastTarget = true;
        }
    }

    /// <summary>
    /// Called by name from DisableSkillUI; it lifts the lockout just as DisableSkillUI(false) does.
    /// </summary>
    public void InvokeEnableSkill() {
        disableSpecialSkillObj.gameObject.SetActive(false);

        disableSlot1.gameObject.SetActive(false);
        coolDownItems[0].transform.parent.GetComponent<Image>().raycastTarget = true;
        disableSlot2.gameObject.SetActive(false);
        coolDownItems[1].transform.parent.GetComponent<Image>().raycastTarget = true;
        disableSlot3.gameObject.SetActive(false);
        coolDownItems[2].transform.parent.GetComponent<Image>().raycastTarget = true;
    }

    /// <summary>
    /// Only 1 and -1 light an arrow; any other value just sets h.
    /// </summary>
    public void OnMoveHorizontal(int _h) {
        if(isDisableControl) {
            return;
        }

        h = _h;
        if(h == 1) {
            rightImg.color = Color.white;
        } else if(h == -1) {
            leftImg.color = Color.white;
        }
    }

    /// <summary>
    /// Clears h and dims both arrows to their idle semi-transparent tint; no disabled-control check
    /// applies here.
    /// </summary>
    public void OnStopHorizontal() {
        h = 0;
        rightImg.color = new Color(1, 1, 1, 0.3764706f);
        leftImg.color = new Color(1, 1, 1, 0.3764706f);
    }

    /// <summary>
    /// Backward input lights the down arrow, cancels auto-move at once and dims the up arrow.
    /// </summary>
    public void OnMoveVertical(int _v) {
        if(isDisableControl) {
            return;
        }

        v = _v;
        if(v == 1) {
            upImg.color = Color.white;
        } else if(v == -1) {
            downImg.color = Color.white;
            curTimeAutoMove = 0;
            autoMove = false;
            upImg.color = new Color(1, 1, 1, 0.3764706f);
        }
    }

    /// <summary>
    /// The up arrow stays lit while auto-move is on, and the timer is cleared only if it had not
    /// reached the switch time.
    /// </summary>
    public void OnStopVertical() {
        v = 0;
        if(!autoMove) {
            upImg.color = new Color(1, 1, 1, 0.3764706f);
        }
        downImg.color = new Color(1, 1, 1, 0.3764706f);

        if(curTimeAutoMove < timeSwitchAutoMove) {
            curTimeAutoMove = 0;
        }
    }

    #region INDICATOR
    /// <summary>
    /// Skips missing or dead cars; otherwise it places the indicator at the car's viewport
    /// position, kept on screen, and aims it.
    /// </summary>
    void MoveIndicatorToObject(CarProperties carProp, int idx, Color _color) {
        if(carProp == null || carProp.IsDie) {
            return;
        }

        MeshRenderer bodyRenderer =  carProp.refBody;
        bool isVisible =  bodyRenderer.IsVisibleFrom(Camera.main);

        // A target behind the camera gives negative z; negating the point flips x and y, so x =
        // 0.5 becomes -0.5 and clamps to the left edge.
        Vector3 indicatorPoint = Camera.main.WorldToViewportPoint(carProp.transform.position);
        if (indicatorPoint.z < 0)
        {
            indicatorPoint *= -1;
        }
      
        // Keeps indicators within a 3% margin of each screen edge.
        Vector3 finalPos = new Vector3(Mathf.Clamp(indicatorPoint.x, 0.03f, 0.97f),
                                                   Mathf.Clamp(indicatorPoint.y, 0.03f, 0.97f),
                                                   0);

        // Pushes indicators out of the lower corners: (0.95, 0.2) moves up to (0.95, 0.4), and
        // (0.8, 0.05) moves left to (0.7, 0.05); the left side mirrors this with 0.1 and 0.3.
        if(finalPos.y <= 0.4f && finalPos.x > 0.9f) {
            finalPos = new Vector3(finalPos.x, 0.4f, 0);
        } else if(finalPos.y <= 0.1f && finalPos.x >= 0.7f) {
            finalPos = new Vector3(0.7f, finalPos.y, 0);
        } else if(finalPos.y <= 0.1f && finalPos.x <= 0.3f) {
            finalPos = new Vector3(0.3f, finalPos.y, 0);
        } else if(finalPos.y <= 0.4f && finalPos.x <= 0.1f) {
            finalPos = new Vector3(finalPos.x, 0.4f, 0);
        }

        // Converts viewport fractions to this rect's local units offset by half its size, so 0.5
        // maps to 0; with a width of 1920, x = 0.97 gives 902.4.
        RectTransform rect = (RectTransform)this.transform;
        Vector3 pos = new Vector3( finalPos.x * rect.sizeDelta.x - rect.sizeDelta.x / 2,
                                                    finalPos.y * rect.sizeDelta.y - rect.sizeDelta.y / 2,
                                                    0);
        // A zero position marks a fresh indicator, which snaps into place. A visible target puts
        // it 92 units above the car, and an off-screen one eases 10% of the way per frame.
        if(indicator[idx].transform.localPosition == Vector3.zero) {
            indicator[idx].transform.localPosition = pos;
        } else {
            if(isVisible) {
                indicator[idx].transform.localPosition = pos + new Vector3(0 , 92 , 0);
            } else {
                indicator[idx].transform.localPosition = Vector3.Lerp(indicator[idx].transform.localPosition, pos, 0.1f);
            }
        }

        // Off-screen, the indicator's left axis is turned toward the rect's origin; on screen it
        // uses a fixed -90° tilt.
        if(!isVisible) {
            indicator[idx].transform.rotation = Quaternion.FromToRotation(Vector3.left, Vector3.zero - indicator[idx].transform.localPosition);
        } else {
            indicator[idx].transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
        }

        // Since LateUpdate hides all indicators first, this runs every frame. Visible cars get an
        // indicator only beyond 100 units from the camera, off-screen cars always.
        if(!indicator[idx].gameObject.activeSelf) {
            if(isVisible) {
                if(Vector3.Distance(Camera.main.transform.position, carProp.transform.position) > 100) {
                    indicator[idx].gameObject.SetActive(true);
                }
            } else {
                indicator[idx].gameObject.SetActive(true);
            }
            //set color
            indicator[idx].color = _color;
        }
    }

    /// <summary>
    /// Zeroing positions makes the next MoveIndicatorToObject call snap the indicator instead of
    /// easing it from an old spot.
    /// </summary>
    public void ResetIndicator() {
        for(int i = 0; i < indicator.Length; i++) {
            indicator[i].transform.localPosition = Vector3.zero;
            indicator[i].gameObject.SetActive(false);
        }
    }

    public void OnChangeSkill() {
        // Forwards to the spawn manager's player when one exists.
        if(SpawnManager.instance.player != null) {
            SpawnManager.instance.player.TestChangeSupportSkill();
        }
    }
    #endregion
}
