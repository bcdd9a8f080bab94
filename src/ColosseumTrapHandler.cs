/*
 * Runs timed flame traps on the server and mirrors their state to clients. Each child of
 * trapContents is a trap, and each has an active flag and a facing direction in two synchronized
 * lists that share its child index. When TrapTrigger fires, the server waits a delay and then
 * polls the trap every frame, casting rays in four directions for a limited time. A hit on a
 * tagged object stops the polling and turns the trap on for a fixed window, facing the hit.
 * Clients react only through list callbacks, which show or hide the trap and rotate it.
 * Serialization sends both lists on a full sync, or a dirty mask followed by the changed lists.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using System.Collections.Generic;

public class ColosseumTrapHandler : NetworkBehaviour {

    public GameObject trapContents;
    /// <summary>
    /// Child objects of trapContents in child order; a trap's position here is the index used in
    /// both sync lists, in TrapTrigger and in Coroutine_FlameTraps.
    /// </summary>
    private List<GameObject> listTraps;

    /// <summary>
    /// Each vector's position is the value stored in listSyncTrapDirection, so reordering changes
    /// what clients show: value 1, for example, means Vector3.right.
    /// </summary>
    private Vector3[] DIRECTIONS = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };

    /// <summary>
    /// Raycast fills this and CheckTrigger reads it straight after, so it only ever holds the
    /// latest ray's result.
    /// </summary>
    private RaycastHit HitInfo;
    public LayerMask TrapDetectLayer;
    public float TrapRange = 24.0f;

    public SyncListBool listSyncTrapActive = new SyncListBool();
    public SyncListInt listSyncTrapDirection = new SyncListInt();

    /// <summary>
    /// One record per running polling coroutine, paired with its trap index, so StopTrapCoroutine
    /// can find it and stop it.
    /// </summary>
    private List<TrapCoroutine> Coroutine_FlameTraps = new List<TrapCoroutine>();

    /// <summary>
    /// Static, so one invocation reaches every subscribed instance; the argument indexes listTraps.
    /// </summary>
    public static Action<int> TrapTrigger;   // int for trap index

    public override void OnStartServer()
    {
        base.OnStartServer();

        // register new game time left
        MainGameObserver.Instance.OnTimeCountdownEvent += HandleOnTimeCountdownEvent;

        int i;
        // Adds one inactive, forward-facing entry per trap child, so the list indices line up with
        // the child indices.
        for (i = 0; i < trapContents.transform.childCount; i++) {
            listSyncTrapActive.Add(false);
            listSyncTrapDirection.Add(0);
        }
        // Marking every index dirty makes all entries go out to clients.
        for (i = 0; i < listSyncTrapActive.Count; i++) {  // dirty to all clients
            listSyncTrapActive.Dirty(i);
            listSyncTrapDirection.Dirty(i);
        }

        if (trapContents != null) {
            listTraps = new List<GameObject>();
            for (i = 0; i < trapContents.transform.childCount; i++) {
                listTraps.Add(trapContents.transform.GetChild(i).gameObject);
            }
        }

        // Removing before adding keeps a single subscription if this runs more than once on the
        // same instance.
        TrapTrigger -= OnTrapTriggered;
        TrapTrigger += OnTrapTriggered;
    }

    void OnDestroy()
    {
        TrapTrigger -= OnTrapTriggered;
        if (MainGameObserver.Instance != null)
            MainGameObserver.Instance.OnTimeCountdownEvent -= HandleOnTimeCountdownEvent;
    }

    void OnTrapTriggered(int i) {
        StartCoroutine(TrapActivateCoroutine(i));
    }

    /// <summary>
    /// Waits the configured delay and then starts per-frame polling for the trap, recording it so
    /// that a hit or the time limit can stop it later.
    /// </summary>
    private IEnumerator TrapActivateCoroutine(int i) {
        yield return new WaitForSeconds(GameLogic.TimeDelayActiveFlameTrap);
        TrapCoroutine trap = new TrapCoroutine();
        trap.coroutine = StartCoroutine(ActivatingFlameTrap(listTraps[i], i));
        trap.index = i;
        Coroutine_FlameTraps.Add(trap);
    }

    public override void OnStartClient()
    {
        base.OnStartClient();

        if (trapContents != null)
        {
            listTraps = new List<GameObject>();
            for (int i = 0; i < trapContents.transform.childCount; i++)
            {
                listTraps.Add(trapContents.transform.GetChild(i).gameObject);
            }
        }

        // Clients apply trap state only through these callbacks, which fire when an entry changes.
        listSyncTrapActive.Callback = OnTriggerTrapChanged;
        listSyncTrapDirection.Callback = OnDirectionChanged;
    }

    void HandleOnTimeCountdownEvent(int timeRemaining) {
        int timeFrame = GameLogic.GameTime - timeRemaining;
        if (timeFrame > GameLogic.TimeStartFlameTrap) {
        }
    }
    private void OnDirectionChanged(SyncListInt.Operation op, int index)
    {
        // Turns the trap toward the stored world direction: value 2 gives Vector3.back, so the
        // trap looks at a point one unit behind it along -Z.
        Vector3 Direction = DIRECTIONS[listSyncTrapDirection[index]];
        listTraps[index].transform.LookAt(listTraps[index].transform.position + Direction);
    }
    private void OnTriggerTrapChanged(SyncListBool.Operation op, int index)
    {
        listTraps[index].SetActive(listSyncTrapActive[index]);
    }

    /// <summary>
    /// Tests all four directions once per frame until the summed Time.deltaTime reaches
    /// TimeActiveFlameTrap. On timeout it hides the trap and drops its record.
    /// </summary>
    private IEnumerator ActivatingFlameTrap(GameObject trapObj, int index)
    {
        float t = 0;
        while (t < GameLogic.TimeActiveFlameTrap) {
            t += Time.deltaTime;
            CheckTrigger(trapObj, index);
            yield return null;
        }
        listSyncTrapActive[index] = false;
        StopTrapCoroutine(index);
    }

    private void CheckTrigger(GameObject trapObj, int index)
    {
        int i = 0;
        do
        {
            // Directions are tested in DIRECTIONS order, and i is both the array index and the
            // direction value sent to clients.
            if (Raycast(trapObj, DIRECTIONS[i]))
            {
                if (HitInfo.transform.CompareTag("Player") || HitInfo.transform.CompareTag("Enemy")
                    || HitInfo.transform.CompareTag("CarCollider"))
                {
                    // Stopping the polling coroutine first means the trap fires and then stays
                    // idle until TrapTrigger fires for it again.
                    StopTrapCoroutine(index);
                    StartCoroutine(FlameTrap(trapObj, i, index)); // trap activate
                }
            }
            i++;
        }
        while (i < DIRECTIONS.Length);
    }

    private IEnumerator FlameTrap(GameObject trapObj, int direction, int index)
    {
        // Setting both entries marks them dirty, so clients show the trap and rotate it toward the
        // hit.
        listSyncTrapActive[index] = true;
        listSyncTrapDirection[index] = direction;

        // delay time to active next check
        yield return new WaitForSeconds(GameLogic.TimeTriggerFlameTrap);
        listSyncTrapActive[index] = false;
    }

    /// <summary>
    /// Draws the ray for the Scene view, then casts TrapRange units from the trap's position,
    /// hitting only the layers in TrapDetectLayer.
    /// </summary>
    private bool Raycast(GameObject origin, Vector3 direction)
    {
        Debug.DrawRay(origin.transform.position, direction * TrapRange, Color.black);
        return Physics.Raycast(origin.transform.position, direction, out HitInfo, TrapRange, TrapDetectLayer);
    }

    /// <summary>
    /// Stops and removes only the first record that matches index.
    /// </summary>
    void StopTrapCoroutine(int index)
    {
        for (int i = 0; i < Coroutine_FlameTraps.Count; i++) {
            if (Coroutine_FlameTraps[i].index == index) {
                StopCoroutine(Coroutine_FlameTraps[i].coroutine);
                Coroutine_FlameTraps.RemoveAt(i);
                break;
            }
        }
    }

    #region UNet generated code
    /// <summary>
    /// Ids that route each list's network messages; the static constructor sets them.
    /// </summary>
    private static int kListlistSyncTrapActive;
    private static int kListlistSyncTrapDirection;

    /// <summary>
    /// Binds each list to this behaviour and its id before any change is sent or received.
    /// </summary>
    void Awake()
    {
        listSyncTrapActive.InitializeBehaviour(this, kListlistSyncTrapActive);
        listSyncTrapDirection.InitializeBehaviour(this, kListlistSyncTrapDirection);
    }

    protected static void InvokeSyncListlistSyncTrapActive(NetworkBehaviour obj, NetworkReader reader)
    {
        // Applies a list message only on an active client; otherwise it logs the call and ignores
        // it.
        if (!NetworkClient.active)
        {
            Debug.LogError("SyncList listSyncTrapActive called on server.");
            return;
        }
        ((ColosseumTrapHandler)(object)obj).listSyncTrapActive.HandleMsg(reader);
    }

    protected static void InvokeSyncListlistSyncTrapDirection(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("SyncList listSyncTrapDirection called on server.");
            return;
        }
        ((ColosseumTrapHandler)(object)obj).listSyncTrapDirection.HandleMsg(reader);
    }

    static ColosseumTrapHandler()
    {
        // Registers the per-list message handlers for this type under the ids assigned here.
        kListlistSyncTrapActive = -1563187467;
        NetworkBehaviour.RegisterSyncListDelegate(typeof(ColosseumTrapHandler), kListlistSyncTrapActive, new NetworkBehaviour.CmdDelegate(InvokeSyncListlistSyncTrapActive));
        kListlistSyncTrapDirection = 1160264810;
        NetworkBehaviour.RegisterSyncListDelegate(typeof(ColosseumTrapHandler), kListlistSyncTrapDirection, new NetworkBehaviour.CmdDelegate(InvokeSyncListlistSyncTrapDirection));
        NetworkCRC.RegisterBehaviour("ColosseumTrapHandler", 0);
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // A full sync writes both lists with no mask, in the same order that the reader's
        // initialState branch expects.
        if (forceAll)
        {
            SyncListBool.WriteInstance(writer, this.listSyncTrapActive);
            SyncListInt.WriteInstance(writer, this.listSyncTrapDirection);
            return true;
        }
        bool flag = false;
        // Bit 1 covers the active list and bit 2 the direction list, and the mask is written once,
        // before the first list. With bits 3, the mask 3 is followed by both lists.
        if ((base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            SyncListBool.WriteInstance(writer, this.listSyncTrapActive);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            SyncListInt.WriteInstance(writer, this.listSyncTrapDirection);
        }
        // When nothing is dirty the mask is still written, and returning false reports no change.
        if (!flag)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return flag;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            SyncListBool.ReadReference(reader, this.listSyncTrapActive);
            SyncListInt.ReadReference(reader, this.listSyncTrapDirection);
            return;
        }
        // Reads the mask that OnSerialize wrote, then each flagged list in the same order.
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0)
        {
            SyncListBool.ReadReference(reader, this.listSyncTrapActive);
        }
        if ((num & 2) != 0)
        {
            SyncListInt.ReadReference(reader, this.listSyncTrapDirection);
        }
    }
    #endregion
}
