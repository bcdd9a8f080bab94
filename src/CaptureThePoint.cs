/*
 * Runs one capture zone for a two-team match. The server tracks which players of each team are
 * inside the trigger, times capture and neutralization with Invoke and coroutines, and gives the
 * owning team one point per interval until a limit ends the match. Trigger enter, trigger exit and
 * OnPlayerDie feed OnTriggerEnter and OnPlayerExitPoint, which update the per-team dictionaries
 * and choose the next transition; InvokeCapturePoint and StopCaptured_Coroutine apply it and chain
 * into each other. Clients learn each transition from client RPCs that raise static actions, and
 * follow scores and ownership through synced fields whose hooks update the ranking labels. Each
 * client also keeps a flag icon on the zone's screen position, clamped to the screen edges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class CaptureThePoint : NetworkBehaviour
{
    /// <summary>
    /// Instance events raised on every peer, client or server. Enter fires for a living player;
    /// exit fires when any player leaves or dies. Both fire before the server logic runs.
    /// </summary>
    public delegate void OnEnterCaptureZoneDelegate(PlayerControllerNetwork player);
    public event OnEnterCaptureZoneDelegate OnEnterCaptureZoneEvent;

    public delegate void OnExitCaptureZoneDelegate(PlayerControllerNetwork player);
    public event OnExitCaptureZoneDelegate OnExitCaptureZoneEvent;

    /// <summary>
    /// Static actions raised by the client RPCs for UI listeners; each receives the team the server
    /// named in the RPC. OnStopCapture is also raised by RpcCapturePoint.
    /// </summary>
    public static Action<Team> OnStartCapture;
    public static Action<Team> OnTogglePauseCapture;
    public static Action<Team> OnNeutralCapture;
    public static Action<Team> OnStopCapture;

    /// <summary>
    /// Set in Awake, so if there is more than one zone, the last one awoken is returned.
    /// </summary>
    private static CaptureThePoint mInstance;
    public static CaptureThePoint Instance => mInstance;

    /// <summary>
    /// Scores are bytes shown with a percent sign. The hooks refresh the ranking labels on clients
    /// that receive a change.
    /// </summary>
    [SyncVar(hook = nameof(UpdatePointTeamA))]
    public byte pointTeamA;
    [SyncVar(hook = nameof(UpdatePointTeamB))]
    public byte pointTeamB;

    /// <summary>
    /// Owner is stored as a signed byte so -1 can be carried; SetTeamCapturedBaseColor treats -1 as
    /// uncaptured. There is no hook: clients redraw ownership through RpcCapturePoint.
    /// </summary>
    [SyncVar]
    public sbyte syncTeamCaptured = -1;

    /// <summary>
    /// Server-side state: the owning team and the team whose capture timer is pending. On clients
    /// only teamCaptured is set, once, in OnStartClient.
    /// </summary>
    private Team teamCaptured = Team.None;
    private Team teamCapturing = Team.None;

    /// <summary>
    /// Players in the zone, keyed by unetId. Only the counts are read, to decide whether a team
    /// still has someone inside. They are filled and emptied only on the server.
    /// </summary>
    private Dictionary<uint, PlayerControllerNetwork> listTeamAinZone = new Dictionary<uint, PlayerControllerNetwork>();
    private Dictionary<uint, PlayerControllerNetwork> listTeamBinZone = new Dictionary<uint, PlayerControllerNetwork>();

    /// <summary>
    /// A non-null handle means that timer is running. Every stop also sets the field to null, so
    /// the null checks stay accurate.
    /// </summary>
    private Coroutine stopCapturedCoroutine;
    private Coroutine upPointCoroutine;

    private void Awake()
    {
        mInstance = this;
    }

    private SpriteRenderer spriteRenderer;
    [SerializeField] private GameObject boxBlue;
    [SerializeField] private GameObject boxRed;

    [SerializeField] private Transform posTarget;
    private Camera camTarget;
    private RectTransform statusIcon;

    /// <summary>
    /// Applies the initial synced state. OnDeserialize writes it without hooks, so the hooks are
    /// called by hand here to fill the score labels. Also creates the flag icon under the object
    /// tagged CameraCanvas.
    /// </summary>
    public override void OnStartClient()
    {
        base.OnStartClient();
        spriteRenderer = GetComponent<SpriteRenderer>();
        camTarget = Camera.main;
        // The bar side is set from the raw synced value, which is -1 while the point is
        // uncaptured.
        ManualSingletonMono<RankingManager>.Instance.captureBarObj.GetComponent<CustomAutoSlide>()
            .SetTeamSide(syncTeamCaptured);
        teamCaptured = (Team)syncTeamCaptured;
        UpdatePointTeamA(pointTeamA);
        UpdatePointTeamB(pointTeamB);
        // The null guard stops a repeated OnStartClient from creating a second icon.
        if (statusIcon == null)
        {
            statusIcon = (Instantiate(Resources.Load("Prefabs/GameStuffs/zFlagCapture")) as GameObject)
                .GetComponent<RectTransform>();
            GameObject cameraCanvas = GameObject.FindGameObjectWithTag("CameraCanvas");
            if (cameraCanvas != null)
            {
                statusIcon.SetParent(cameraCanvas.transform);
                statusIcon.localPosition = Vector3.zero;
                statusIcon.localScale = Vector3.one;
            }
            else Debug.LogError("Can't found CameraCanvas");
        }
    }

    /// <summary>
    /// Each frame, moves the flag icon to the zone's projected screen position, clamped inside the
    /// screen.
    /// </summary>
    [ClientCallback]
    private void Update()
    {
        if (!NetworkClient.active) return;

        if (camTarget != null && statusIcon != null)
        {
            // Working in camera space and raising z to at least 1 projects a zone behind the
            // camera in front of it. Viewport x and y then still point toward the zone instead of
            // mirroring.
            var cameraSpacePos = camTarget.transform.InverseTransformPoint(posTarget.position);
            cameraSpacePos.z = Mathf.Max(cameraSpacePos.z, 1f);
            var viewPortPos = camTarget.WorldToViewportPoint(camTarget.transform.TransformPoint(cameraSpacePos));
            // Clamping to [0.03, 0.97] keeps the icon's centre inside a small margin of the
            // screen.
            var halfSizeX = 0.03f;
            var halfSizeY = 0.03f;
            var viewSpace = new Vector2(Mathf.Clamp(viewPortPos.x, halfSizeX, 1 - halfSizeX),
                Mathf.Clamp(viewPortPos.y, halfSizeY, 1 - halfSizeY));
            // These branches push the icon out of the bottom corner regions. For example, viewport
            // (0.95, 0.2) matches the first branch and becomes (0.95, 0.4). At most one branch
            // applies per frame.
            if (viewSpace.y <= 0.40f && viewSpace.x > 0.9f)
            {
                viewSpace = new Vector3(viewSpace.x, 0.4f);
            }
            else if (viewSpace.y <= 0.1f && viewSpace.x >= 0.7f)
            {
                viewSpace = new Vector3(0.7f, viewSpace.y);
            }
            else if (viewSpace.y <= 0.1f && viewSpace.x <= 0.3f)
            {
                viewSpace = new Vector3(0.3f, viewSpace.y);
            }
            else if (viewSpace.y <= 0.40f && viewSpace.x <= 0.1f)
            {
                viewSpace = new Vector3(viewSpace.x, 0.4f);
            }

            // Visibility is judged on the unclamped position. An on-screen zone snaps the icon
            // into place; an off-screen one moves it 5% of the way per frame. Anchored position is
            // measured from the screen centre: on a 1920-wide screen, x 0.95 gives 0.95*1920 - 960
            // = 864.
            if (viewPortPos.x > 0 && viewPortPos.x < 1 && viewPortPos.y > 0 && viewPortPos.y < 1)
            {
                statusIcon.anchoredPosition = new Vector2(viewSpace.x * Screen.width - Screen.width / 2,
                    viewSpace.y * Screen.height - Screen.height / 2);
            }
            else
            {
                statusIcon.anchoredPosition = Vector2.Lerp(statusIcon.anchoredPosition,
                    new Vector2(viewSpace.x * Screen.width - Screen.width / 2,
                        viewSpace.y * Screen.height - Screen.height / 2), 0.05f);
            }
        }
    }

    /// <summary>
    /// Dead players are ignored. On the server this first chooses the transition from the current
    /// owner and capturer, and only then records the player in its team's dictionary. The checks
    /// therefore never count the entering player.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        if (col.transform.root.GetComponent<PlayerControllerNetwork>() != null)
        {
            var player = col.transform.root.GetComponent<PlayerControllerNetwork>();
            if (player.carProps.IsDie) return;
            OnEnterCaptureZoneEvent?.Invoke(player);

            if (isServer)
            {
                var team = player.team;

                // Uncaptured point: the first team in starts the capture timer. Later entrants of
                // either team do not restart it.
                if (teamCaptured == Team.None)
                {
                    if (teamCapturing == Team.None)
                    {
                        // Team A maps to 0 and any other team maps to 1.
                        teamCapturing = (Team)(team == (byte)Team.A ? 0 : 1);

                        CallRpcStartCapturePoint(team);

                        // Called by name, so renaming InvokeCapturePoint silently breaks this.
                        // CancelInvoke uses the same string.
                        Invoke("InvokeCapturePoint", SGConfigManager.Instance.configCapturePoint.timeRequireCapture);
                    }
                }
                else if (team != (int)teamCaptured)
                {
                    // Opponent of the owner entering: neutralization starts only if no member of
                    // the other team is in the zone. Only the first such entrant starts the timer,
                    // but every such entrant sends the neutral RPC.
                    var haveMemberTeamEnemy = false;

                    if (team == (byte)Team.A)
                    {
                        haveMemberTeamEnemy = CheckHavePlayerInZone((byte)Team.B);
                    }
                    else if (team == (byte)Team.B)
                    {
                        haveMemberTeamEnemy = CheckHavePlayerInZone((byte)Team.A);
                    }

                    if (!haveMemberTeamEnemy)
                    {
                        CallRpcNeutralCapturePoint(team);

                        if (stopCapturedCoroutine == null)
                        {
                            stopCapturedCoroutine = StartCoroutine(StopCaptured_Coroutine(
                                SGConfigManager.Instance.configCapturePoint.timeStopCaptured, team));
                        }
                    }
                }
                else if (team == (int)teamCaptured)
                {
                    // Owner entering while a neutralization timer runs: the timer is cancelled and
                    // clients get the pause toggle.
                    if (stopCapturedCoroutine != null)
                    {
                        CallRpcTogglePauseCapturePoint(team);

                        StopCoroutine(stopCapturedCoroutine);
                        stopCapturedCoroutine = null;
                    }
                }

                // Players of any team other than A or B are not tracked.
                switch (team)
                {
                    case (byte)Team.A:
                        if (!listTeamAinZone.ContainsKey(player.unetId))
                            listTeamAinZone.Add(player.unetId, player);
                        break;

                    case (byte)Team.B:
                        if (!listTeamBinZone.ContainsKey(player.unetId))
                            listTeamBinZone.Add(player.unetId, player);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns whether the team has at least one tracked player in the zone. Unknown team values
    /// give false.
    /// </summary>
    private bool CheckHavePlayerInZone(byte team)
    {
        switch (team)
        {
            case (byte)Team.A:
                return listTeamAinZone.Count > 0;
            case (byte)Team.B:
                return listTeamBinZone.Count > 0;
            default:
                return false;
        }
    }

    /// <summary>
    /// Dead players are not filtered here. Removal is guarded by ContainsKey, so a player already
    /// removed through OnPlayerDie is simply not found.
    /// </summary>
    private void OnTriggerExit(Collider col)
    {
        if (col.transform.root.GetComponent<PlayerControllerNetwork>() != null)
        {
            var player = col.transform.root.GetComponent<PlayerControllerNetwork>();
            OnPlayerExitPoint(player);
        }
    }

    /// <summary>
    /// Treats a death as leaving the zone, so a dead player stops counting toward capture.
    /// </summary>
    public void OnPlayerDie(PlayerControllerNetwork player)
    {
        OnPlayerExitPoint(player);
    }

    /// <summary>
    /// Removes the player first, so haveSameTeam and haveDifferentTeam describe the zone after the
    /// departure. Then it chooses the transition from the current owner.
    /// </summary>
    private void OnPlayerExitPoint(PlayerControllerNetwork player)
    {
        OnExitCaptureZoneEvent?.Invoke(player);
        if (isServer)
        {
            var team = player.team;

            switch (team)
            {
                case (byte)Team.A:
                    if (listTeamAinZone.ContainsKey(player.unetId))
                        listTeamAinZone.Remove(player.unetId);
                    break;

                case (byte)Team.B:
                    if (listTeamBinZone.ContainsKey(player.unetId))
                        listTeamBinZone.Remove(player.unetId);
                    break;
            }

            var haveSameTeam = false;

            if (team == (byte)Team.A)
            {
                haveSameTeam = CheckHavePlayerInZone(team);
            }

            if (team == (byte)Team.B)
            {
                haveSameTeam = CheckHavePlayerInZone(team);
            }

            var haveDifferentTeam = false;

            if (team == (byte)Team.A)
            {
                haveDifferentTeam = CheckHavePlayerInZone((byte)Team.B);
            }

            if (team == (byte)Team.B)
            {
                haveDifferentTeam = CheckHavePlayerInZone((byte)Team.A);
            }

            // Uncaptured point: when the last member of the capturing team leaves, the timer is
            // cancelled. If opponents remain, they start a fresh full-length capture.
            if (teamCaptured == Team.None)
            {
                if (team == (int)teamCapturing)
                {
                    if (haveSameTeam) return;
                    teamCapturing = Team.None;
                    CancelInvoke("InvokeCapturePoint");
                    CallRpcStopCapturePoint(team);

                    if (haveDifferentTeam)
                    {
                        // Flips the leaving team: 0 becomes 1 and anything else becomes 0.
                        teamCapturing = (Team)(team == 0 ? 1 : 0);
                        CallRpcStartCapturePoint((byte)teamCapturing);

                        Invoke("InvokeCapturePoint", SGConfigManager.Instance.configCapturePoint.timeRequireCapture);
                    }
                }
            }
            else if (team == (int)teamCaptured)
            {
                // Last owner leaving with opponents inside: neutralization starts for the
                // opponents. If that timer is already running, only the pause toggle is sent.
                if (haveSameTeam) return;

                if (haveDifferentTeam)
                {
                    var teamCapture = team == 0 ? 1 : 0;
                    if (stopCapturedCoroutine == null)
                    {
                        stopCapturedCoroutine = StartCoroutine(
                            StopCaptured_Coroutine(SGConfigManager.Instance.configCapturePoint.timeStopCaptured,
                                teamCapture));
                        CallRpcNeutralCapturePoint((byte)teamCapture);
                    }
                    else
                    {
                        CallRpcTogglePauseCapturePoint((byte)teamCapture);
                    }
                }
            }
            else if (team != (int)teamCaptured)
            {
                // Last opponent leaving a captured point: clients get the stop RPC and any
                // neutralization timer is cancelled, so a later attempt starts from zero.
                if (haveSameTeam) return;

                CallRpcStopCapturePoint(team);
                if (stopCapturedCoroutine != null)
                {
                    StopCoroutine(stopCapturedCoroutine);
                    stopCapturedCoroutine = null;
                }
            }
        }
    }


    /// <summary>
    /// Completes a capture: ownership moves to the capturing team, is synced, and scoring starts.
    /// </summary>
    private void InvokeCapturePoint()
    {
        teamCaptured = teamCapturing;
        // Setting through the property marks the dirty bit, so clients receive the new owner.
        NetworksyncTeamCaptured = (sbyte)teamCaptured;
        teamCapturing = Team.None;

        CallRpcCapturePoint((sbyte)teamCaptured);

        // StopCaptured_Coroutine stops the scoring coroutine when the point turns neutral. If it
        // is still running here, it is left alone and keeps scoring for the team it was started
        // with.
        if (upPointCoroutine == null)
        {
            upPointCoroutine = StartCoroutine(UpPoint_Coroutine((int)teamCaptured));
        }

        if (stopCapturedCoroutine != null)
        {
            StopCoroutine(stopCapturedCoroutine);
            stopCapturedCoroutine = null;
        }
    }

    /// <summary>
    /// After timeDelay seconds of neutralization, the point turns neutral and the recapturing team
    /// immediately starts its own capture. Taking an owned point therefore takes timeStopCaptured
    /// plus timeRequireCapture seconds; for example, 5 and 10 give 15.
    /// </summary>
    private IEnumerator StopCaptured_Coroutine(float timeDelay, int _teamRecapture)
    {
        yield return new WaitForSeconds(timeDelay);
        teamCaptured = Team.None;
        NetworksyncTeamCaptured = (sbyte)teamCaptured;
        // 0 stays 0 and any other value becomes 1.
        teamCapturing = (Team)(_teamRecapture == 0 ? 0 : 1);
        stopCapturedCoroutine = null;

        // Sends the neutral owner value so clients grey out the zone.
        CallRpcCapturePoint((sbyte)teamCaptured);

        if (upPointCoroutine != null)
        {
            StopCoroutine(upPointCoroutine);
            upPointCoroutine = null;
        }

        CallRpcStartCapturePoint((byte)teamCapturing);

        Invoke("InvokeCapturePoint", SGConfigManager.Instance.configCapturePoint.timeRequireCapture);
    }

    /// <summary>
    /// Adds one point per timeCountUp seconds to the team it was started with. The interval is read
    /// once, so a config change applies only to the next run.
    /// </summary>
    private IEnumerator UpPoint_Coroutine(int _team)
    {
        var delay = new WaitForSeconds(SGConfigManager.Instance.configCapturePoint.timeCountUp);
        while (true)
        {
            yield return delay;
            if (_team == (int)Team.A)
            {
                NetworkpointTeamA++;
            }
            else if (_team == (int)Team.B)
            {
                NetworkpointTeamB++;
            }

            // Reaching GameLogic.LimitCapturePoint ends the match. For example, with a 4-second
            // interval and a limit of 100, an uncontested owner needs 400 seconds.
            if (pointTeamA >= GameLogic.LimitCapturePoint || pointTeamB >= GameLogic.LimitCapturePoint)
            {
                MainGameObserver.Instance.RewardEndMatch();
                MainGameObserver.Instance.CallRpcEndGame();

                // A tie goes to team B, because pointTeamA <= pointTeamB picks B.
                byte teamWin = (pointTeamA) <= (pointTeamB) ? (byte)Team.B : (byte)Team.A;

                CallRpcShowResult(teamWin);

                break;
            }
        }

        // Reached only after the match ends. Clearing the handle lets the null check in
        // InvokeCapturePoint start scoring again.
        upPointCoroutine = null;
    }

    /// <summary>
    /// RPC bodies run on clients and raise the matching static action, with the team value cast
    /// back to Team.
    /// </summary>
    [ClientRpc]
    private void RpcStartCapturePoint(byte teamCaptured)
    {
        if (OnStartCapture != null)
            OnStartCapture((Team)teamCaptured);
    }

    [ClientRpc]
    private void RpcStopCapturePoint(byte teamCaptured)
    {
        if (OnStopCapture != null)
            OnStopCapture((Team)teamCaptured);
    }

    [ClientRpc]
    private void RpcTogglePauseCapturePoint(byte teamCaptured)
    {
        if (OnTogglePauseCapture != null)
            OnTogglePauseCapture((Team)teamCaptured);
    }

    [ClientRpc]
    private void RpcNeutralCapturePoint(byte teamCaptured)
    {
        if (OnNeutralCapture != null)
            OnNeutralCapture((Team)teamCaptured);
    }

    /// <summary>
    /// Reports the end of a capture through OnStopCapture and recolours the zone. The parameter is
    /// signed so -1 for neutral survives.
    /// </summary>
    [ClientRpc]
    private void RpcCapturePoint(sbyte teamCaptured)
    {
        if (OnStopCapture != null)
            OnStopCapture((Team)teamCaptured);
        SetTeamCapturedBaseColor(teamCaptured);
    }

    /// <summary>
    /// Each client compares its own player's team with the winner to show victory or defeat.
    /// </summary>
    [ClientRpc]
    public void RpcShowResult(byte teamWin)
    {
        var team = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.team;
        if (team == teamWin)
        {
            ManualSingletonMono<RankingManager>.Instance.lbMatchResult.text = "VICTORY";
            ManualSingletonMono<RankingManager>.Instance.lbMatchResult.transform.parent.GetComponent<Image>().color =
                new Color(1f, 0.6392157f, 0f, 0.5882353f);
        }
        else
        {
            ManualSingletonMono<RankingManager>.Instance.lbMatchResult.text = "DEFEAT";
            ManualSingletonMono<RankingManager>.Instance.lbMatchResult.transform.parent.GetComponent<Image>().color =
                new Color(1f, 0.101960786f, 0f, 0.5882353f);
        }
    }

    /// <summary>
    /// SyncVar hook, also called directly from OnStartClient and OnDeserialize. It stores the value
    /// itself because OnDeserialize only calls the hook for a changed score.
    /// </summary>
    public void UpdatePointTeamA(byte _point)
    {
        pointTeamA = _point;
        ManualSingletonMono<RankingManager>.Instance.lbCaptureTeamA.text = $"{pointTeamA}%";
    }

    public void UpdatePointTeamB(byte _point)
    {
        pointTeamB = _point;
        ManualSingletonMono<RankingManager>.Instance.lbCaptureTeamB.text = $"{pointTeamB}%";
    }

    /// <summary>
    /// -1 means neutral: the sprite turns grey, both boxes are hidden, and the ranking icons and
    /// bar side stay as they were. Team A gets blue and any other value gets red; in both cases the
    /// bar side follows.
    /// </summary>
    public void SetTeamCapturedBaseColor(int teamCaptured)
    {
        if (teamCaptured == -1)
        {
            spriteRenderer.color = new Color(0.5137255f, 0.5137255f, 0.5137255f);
            boxBlue.SetActive(false);
            boxRed.SetActive(false);
        }
        else
        {
            if (teamCaptured == (int)Team.A)
            {
                spriteRenderer.color = new Color(0f, 0.8352941f, 1f);
                boxBlue.SetActive(true);
                boxRed.SetActive(false);
                ManualSingletonMono<RankingManager>.Instance.iconTeamA.SetActive(true);
                ManualSingletonMono<RankingManager>.Instance.iconTeamB.SetActive(false);
            }
            else
            {
                spriteRenderer.color = new Color(1, 0.30980393f, 0f);
                boxBlue.SetActive(false);
                boxRed.SetActive(true);
                ManualSingletonMono<RankingManager>.Instance.iconTeamA.SetActive(false);
                ManualSingletonMono<RankingManager>.Instance.iconTeamB.SetActive(true);
            }

            ManualSingletonMono<RankingManager>.Instance.captureBarObj.GetComponent<CustomAutoSlide>()
                .SetTeamSide(teamCaptured);
        }
    }

    #region UNET ----------------------------------------------------------

    /// <summary>
    /// Ids that pair each RPC with its handler. Senders write them and the static constructor
    /// registers them, so both must use the same value.
    /// </summary>
    private static int kRpcRpcStartCapturePoint;
    private static int kRpcRpcStopCapturePoint;
    private static int kRpcRpcTogglePauseCapturePoint;
    private static int kRpcRpcNeutralCapturePoint;
    private static int kRpcRpcCapturePoint;
    private static int kRpcRpcShowResult;

    /// <summary>
    /// Receive-side handlers: each reads one packed value and narrows it to the RPC's parameter
    /// type. Without an active client they only log an error.
    /// </summary>
    protected static void InvokeRpcRpcStartCapturePoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartCapturePoint called on server.");
            return;
        }
        ((CaptureThePoint)(object)obj).RpcStartCapturePoint((byte)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcStopCapturePoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStopCapturePoint called on server.");
            return;
        }
        ((CaptureThePoint)(object)obj).RpcStopCapturePoint((byte)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcTogglePauseCapturePoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcTogglePauseCapturePoint called on server.");
            return;
        }
        ((CaptureThePoint)(object)obj).RpcTogglePauseCapturePoint((byte)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcNeutralCapturePoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcNeutralCapturePoint called on server.");
            return;
        }
        ((CaptureThePoint)(object)obj).RpcNeutralCapturePoint((byte)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Narrowing to sbyte restores -1. The sender writes (uint)(sbyte)-1 = 4294967295, and the cast
    /// back keeps the low byte, giving -1.
    /// </summary>
    protected static void InvokeRpcRpcCapturePoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCapturePoint called on server.");
            return;
        }
        ((CaptureThePoint)(object)obj).RpcCapturePoint((sbyte)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcShowResult(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcShowResult called on server.");
            return;
        }
        ((CaptureThePoint)(object)obj).RpcShowResult((byte)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Server-only senders. Message layout: a zero short, the Rpc message type, the RPC id, this
    /// object's netId, then the team as a packed uint, sent on channel 0. Calling one on a client
    /// only logs an error.
    /// </summary>
    public void CallRpcStartCapturePoint(byte teamCaptured)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStartCapturePoint called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcStartCapturePoint);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)teamCaptured);
        base.SendRPCInternal(networkWriter, 0, "RpcStartCapturePoint");
    }

    public void CallRpcStopCapturePoint(byte teamCaptured)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStopCapturePoint called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcStopCapturePoint);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)teamCaptured);
        base.SendRPCInternal(networkWriter, 0, "RpcStopCapturePoint");
    }

    public void CallRpcTogglePauseCapturePoint(byte teamCaptured)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTogglePauseCapturePoint called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcTogglePauseCapturePoint);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)teamCaptured);
        base.SendRPCInternal(networkWriter, 0, "RpcTogglePauseCapturePoint");
    }

    public void CallRpcNeutralCapturePoint(byte teamCaptured)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcNeutralCapturePoint called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcNeutralCapturePoint);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)teamCaptured);
        base.SendRPCInternal(networkWriter, 0, "RpcNeutralCapturePoint");
    }

    public void CallRpcCapturePoint(sbyte teamCaptured)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcCapturePoint called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcCapturePoint);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)teamCaptured);
        base.SendRPCInternal(networkWriter, 0, "RpcCapturePoint");
    }

    public void CallRpcShowResult(byte teamWin)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcShowResult called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcShowResult);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)teamWin);
        base.SendRPCInternal(networkWriter, 0, "RpcShowResult");
    }

    /// <summary>
    /// Server-side setter for the score. On a host, the hook runs at once for the local client,
    /// with syncVarHookGuard preventing re-entry. Then SetSyncVar stores the value and marks dirty
    /// bit 1. Bits 1, 2 and 4 match the masks in OnSerialize and OnDeserialize.
    /// </summary>
    public Byte NetworkpointTeamA
    {
        get
        {
            return this.pointTeamA;
        }
        set
        {
            Byte b = value;
            ref Byte c = ref this.pointTeamA;
            int d = 1;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.UpdatePointTeamA(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar<Byte>(b, ref c, (uint)d);
        }
    }

    public Byte NetworkpointTeamB
    {
        get
        {
            return this.pointTeamB;
        }
        set
        {
            Byte b = value;
            ref Byte c = ref this.pointTeamB;
            int d = 2;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.UpdatePointTeamB(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar<Byte>(b, ref c, (uint)d);
        }
    }

    /// <summary>
    /// No hook, so nothing runs locally before SetSyncVar stores the owner under bit 4.
    /// </summary>
    public SByte NetworksyncTeamCaptured
    {
        get
        {
            return this.syncTeamCaptured;
        }
        set
        {
            this.SetSyncVar<SByte>(value, ref this.syncTeamCaptured, 4u);
        }
    }

    /// <summary>
    /// Registers each receive handler under its id for this type, and registers the behaviour name
    /// for the network CRC check.
    /// </summary>
    static CaptureThePoint()
    {
        kRpcRpcStartCapturePoint = -1678466191;
        NetworkBehaviour.RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcStartCapturePoint, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcStartCapturePoint));
        kRpcRpcStopCapturePoint = 833690195;
        NetworkBehaviour.RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcStopCapturePoint, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcStopCapturePoint));
        kRpcRpcTogglePauseCapturePoint = 1973985807;
        NetworkBehaviour.RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcTogglePauseCapturePoint, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcTogglePauseCapturePoint));
        kRpcRpcNeutralCapturePoint = 1985857726;
        NetworkBehaviour.RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcNeutralCapturePoint, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcNeutralCapturePoint));
        kRpcRpcCapturePoint = 1171071019;
        NetworkBehaviour.RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcCapturePoint, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcCapturePoint));
        kRpcRpcShowResult = 1811941031;
        NetworkBehaviour.RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcShowResult, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcShowResult));
        NetworkCRC.RegisterBehaviour("CaptureThePoint", 0);
    }

    /// <summary>
    /// Full state writes all three values in field order, with no mask. A delta writes the dirty
    /// mask once, before the first dirty value, then the dirty values in bit order. For example,
    /// bits 1 and 4 dirty give mask 5, then pointTeamA, then syncTeamCaptured. With none of the
    /// three dirty, the mask alone is written and false is returned.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool flag;
        if (forceAll)
        {
            writer.WritePackedUInt32((uint)this.pointTeamA);
            writer.WritePackedUInt32((uint)this.pointTeamB);
            writer.WritePackedUInt32((uint)this.syncTeamCaptured);
            return true;
        }
        flag = false;
        if ((base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.pointTeamA);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.pointTeamB);
        }
        if ((base.syncVarDirtyBits & 4u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.syncTeamCaptured);
        }
        if (!flag)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return flag;
    }

    /// <summary>
    /// Reads in the same order as OnSerialize. Initial state sets the fields directly with no
    /// hooks. Deltas route scores through the hooks so labels update, while syncTeamCaptured is
    /// stored directly.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            this.pointTeamA = (Byte)reader.ReadPackedUInt32();
            this.pointTeamB = (Byte)reader.ReadPackedUInt32();
            this.syncTeamCaptured = (SByte)reader.ReadPackedUInt32();
            return;
        }
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0)
        {
            this.UpdatePointTeamA((Byte)reader.ReadPackedUInt32());
        }
        if ((num & 2) != 0)
        {
            this.UpdatePointTeamB((Byte)reader.ReadPackedUInt32());
        }
        if ((num & 4) != 0)
        {
            this.syncTeamCaptured = (SByte)reader.ReadPackedUInt32();
        }
    }
    #endregion
}
