/*
 * Relays vehicle special-skill events across a UNet session. A client calls a CallCmd method,
 * which runs the Cmd directly when this instance is also the server and otherwise sends the
 * arguments as a Command message. On the server, most Cmd methods pass the values on through the
 * matching CallRpc method, and each client's Rpc handler applies the effect locally. Projectiles
 * are found again on each machine only by scene object names built as prefix, owner id and index
 * joined with underscores. Players are looked up by net id in
 * SGPlayersManager.Instance.unetPlayers. The static constructor pairs each hash with the reader
 * that decodes its fields, so writers and readers must agree on field order and encoding.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

// khởi tạo kết nối
// kế thừa các hàm của unity network
[NetworkSettings(channel = 0, sendInterval = 0.05f)]
public class PlayerSkillCommands : NetworkBehaviour
{
    #region spider mine
    /// <summary>
    /// Server side of a spider mine launch. It passes all four values unchanged to
    /// CallRpcFireSpiderMine, so every client spawns the mines itself from the same index list,
    /// position and rotation.
    /// </summary>
    [Command]
    public void CmdFireSpiderMine(string strIndexs, uint pNetId, Vector3 position, CompressedRotation _compressedRotation)
    {
        this.CallRpcFireSpiderMine(strIndexs, pNetId, position, _compressedRotation);
    }

    [ClientRpc]
    public void RpcFireSpiderMine(string strIndexs, uint pNetId, Vector3 position, CompressedRotation _compressedRotation)
    {
        // The index list is split on underscores, and each part becomes one mine. An empty string
        // still yields one empty part, so one mine is spawned.
        string[] strArr = strIndexs.Split('_');

        // If the owner's net id is not in unetPlayers on this client, no mine is spawned here at
        // all, and later lookups by name for these mines will find nothing.
        if (SGPlayersManager.Instance.unetPlayers.ContainsKey(pNetId))
        {
            for (int i = 0; i < strArr.Length; i++)
            {
                // The owner's gunner special skill must be a HummerSpecialSkill; any other type
                // makes this cast throw InvalidCastException.
                HummerSpecialSkill hummerSkill = (HummerSpecialSkill)SGPlayersManager.Instance.unetPlayers[pNetId].pNet.carProps.gunner.specialSkill;
                // Each name joins the owner id, the list part and the loop position. For pNetId 7
                // and "3_4", the mines are named SpiderMine_7_3_0 and SpiderMine_7_4_1. All mines
                // get the same position, and the rotation is unpacked once per mine and passed as
                // Euler angles.
                hummerSkill.FireTriGrenade(position, DataCompression.ReadCompressedRotation(_compressedRotation).eulerAngles, "SpiderMine_" + pNetId + "_" + strArr[i] + "_" + i);
            }
        }
    }

    /// <summary>
    /// Server side of locking a mine onto a target: the index, owner and target ids are passed
    /// unchanged to CallRpcMineTarget.
    /// </summary>
    [Command]
    public void CmdMineTarget(int idx, uint ownerId, uint targetID)
    {
        this.CallRpcMineTarget(idx, ownerId, targetID);
    }

    [ClientRpc]
    public void RpcMineTarget(int idx, uint ownerId, uint targetID)
    {
        // Finds the mine by the name SpiderMine_, owner id, underscore, index; owner 7 and index 3
        // give SpiderMine_7_3. GameObject.Find only returns active objects, so a mine that is
        // inactive or never spawned on this client lands in the error branch.
        GameObject projectile = GameObject.Find("SpiderMine_" + ownerId + "_" + idx);
        if (projectile != null)
        {
            SpiderMine spiderMine = projectile.GetComponent<SpiderMine>();
            // An unknown target id leaves the BaseProjectile target as it was, but the mine is
            // still woken and released to physics below.
            if (SGPlayersManager.Instance.unetPlayers.ContainsKey(targetID))
            {
                projectile.GetComponent<BaseProjectile>().Target = SGPlayersManager.Instance.unetPlayers[targetID].pNet.transform;
            }

            if (spiderMine.anim != null)
            {
                // The awake clip restarts from time 0. It then fades to weight 0 over 0.5 s while
                // forward rises to weight 1 over 0.3 s, so forward soon takes over.
                spiderMine.anim.Play("awake");
                spiderMine.anim["awake"].time = 0;
                spiderMine.anim.Blend("awake", 0, 0.5f);
                spiderMine.anim.Blend("forward", 1, 0.3f);
                AnimationState forwardState = spiderMine.anim["forward"];
                // Forward playback speed follows the mine's speed field, so a faster mine also
                // animates faster.
                forwardState.speed = spiderMine.speed;
            }

            // The mine is marked as locked, and its rigidbody is made non-kinematic so physics can
            // move it toward the target.
            spiderMine.isLockTarget = true;
            spiderMine.rigid.isKinematic = false;
        }
        else
        {
            Debug.LogError("SpiderMine_" + ownerId + "_" + idx + " not found!!!");
        }
    }

    [Command]
    public void CmdDestroySpiderMine(int idx, uint ownerId)
    {
        this.CallRpcDestroySpiderMine(idx, ownerId);
    }

    [ClientRpc]
    public void RpcDestroySpiderMine(int idx, uint ownerId)
    {
        // Looks up the mine by the same three-part name as RpcMineTarget. Unlike that method, a
        // missing mine is ignored here without logging.
        GameObject spiderMine = GameObject.Find("SpiderMine_" + ownerId + "_" + idx);
        if (spiderMine != null)
        {
            spiderMine.GetComponent<SpiderMine>().BurstSpiderMine();
        }
    }

    /// <summary>
    /// The index is a byte, so values range from 0 to 255, and it is sent as a packed unsigned int.
    /// The name looked up on clients is Proximine_, owner id, underscore, index.
    /// </summary>
    [Command]
    public void CmdDestroyProximine(byte idx, uint ownerId)
    {
        this.CallRpcDestroyProximine(idx, ownerId);
    }

    [ClientRpc]
    public void RpcDestroyProximine(byte idx, uint ownerId)
    {
        GameObject projectile = GameObject.Find("Proximine_" + ownerId + "_" + idx);
        if (projectile != null)
        {
            projectile.GetComponent<Mine>().BurstMine();
        }
    }

    [Command]
    public void CmdDestroyNapalmBomb(byte idx, uint ownerId, uint targetId)
    {
        this.CallRpcDestroyNapalmBomb(idx, ownerId, targetId);
    }

    [ClientRpc]
    public void RpcDestroyNapalmBomb(byte idx, uint ownerId, uint targetId)
    {
        // Looks up the bomb by the name NapalmBomb_, owner id, underscore, index. A bomb not found
        // on this client is ignored.
        GameObject projectile = GameObject.Find("NapalmBomb_" + ownerId + "_" + idx);
        if (projectile != null)
        {
            // A target id of 0 counts as no target, as does an id this client does not know. In
            // both cases the bomb bursts with a null target object.
            if (targetId == 0 || !SGPlayersManager.Instance.unetPlayers.ContainsKey(targetId))
            {
                projectile.GetComponent<NapalmBombProjectile>().BurstMine(null);
            }
            else
            {
                projectile.GetComponent<NapalmBombProjectile>().BurstMine(SGPlayersManager.Instance.unetPlayers[targetId].pNet.gameObject);
            }
        }
    }
    #endregion

    #region Motor false 1
    [Command]
    public void CmdFireLaserBeam()
    {
        // The server reads its own copy of the car's state, and a dead car sends nothing. The
        // client passes no arguments: the start point is the server's special-skill transform
        // position, and the direction is this object's rotation as Euler angles.
        CarProperties carData = GetComponent<BaseControllerNetwork>().carProps;
        if (carData.IsDie)
        {
            return;
        }

        CallRpcFireLaserBeam(carData.gunner.specialSkill.transform.position, transform.rotation.eulerAngles);
    }
    [ClientRpc]
    public void RpcFireLaserBeam(Vector3 pos, Vector3 dir)
    {
        // Each client uses its own copy of this car's gunner skill, which must be a
        // MotorSpecialSkill, or the cast throws.
        MotorSpecialSkill motorSkill = (MotorSpecialSkill)GetComponent<BaseControllerNetwork>().carProps.gunner.specialSkill;
        motorSkill.ActiveLaserBeam(pos, dir);
    }


    #endregion

    #region Tesla false 2
    /// <summary>
    /// Server side of the stun: the player id and duration are passed unchanged to CallRpcStun.
    /// </summary>
    [Command]
    public void CmdStun(uint ownerId, float stunDuration)
    {
        this.CallRpcStun(ownerId, stunDuration);
    }

    [ClientRpc]
    public void RpcStun(uint ownerId, float stunDuration)
    {
        // The effect goes on the player whose id is ownerId. A client that does not know that id
        // does nothing.
        if (SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerId))
        {
            PlayerControllerNetwork player = SGPlayersManager.Instance.unetPlayers[ownerId].pNet;
            // The asset at this path is copied with Instantiate, so setting the duration changes
            // only this copy and not the shared asset. The asset must be a StunEffect, because as
            // yields null otherwise.
            StunEffect statusEffect = Instantiate(Resources.Load("Ability/StatusEffect/StunTesla")) as StunEffect;
            statusEffect.duration = stunDuration;
            // The same player's game object is passed as the second AddEffect argument.
            player.carProps.statusEffectManager.AddEffect(statusEffect, SGPlayersManager.Instance.unetPlayers[ownerId].pNet.gameObject);
        }
    }
    #endregion

    #region freeze grenade false 3

    /// <summary>
    /// Server side of the freeze grenade: the player id and duration are passed unchanged to
    /// CallRpcFreeze.
    /// </summary>
    [Command]
    public void CmdFreeze(uint ownerId, float _duration)
    {
        this.CallRpcFreeze(ownerId, _duration);
    }

    [ClientRpc]
    public void RpcFreeze(uint ownerId, float _duration)
    {
        if (SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerId))
        {
            PlayerControllerNetwork player = SGPlayersManager.Instance.unetPlayers[ownerId].pNet;
            // The typed Load returns the FreezeEffect directly. Copying it keeps the duration
            // change local, as in RpcStun.
            FreezeEffect statusEffect = Instantiate(Resources.Load<FreezeEffect>("Ability/StatusEffect/Freeze"));
            statusEffect.duration = _duration;
            player.carProps.statusEffectManager.AddEffect(statusEffect, SGPlayersManager.Instance.unetPlayers[ownerId].pNet.gameObject);
        }
    }
    #endregion

    #region freeze false 4
    /// <summary>
    /// Server side of the frost skill: the player id and duration are passed unchanged to
    /// CallRpcActiveFrost.
    /// </summary>
    [Command]
    public void CmdActiveFrost(uint ownerId, float duration)
    {
        this.CallRpcActiveFrost(ownerId, duration);
    }
    [ClientRpc]
    public void RpcActiveFrost(uint ownerId, float duration)
    {
        if (SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerId))
        {
            PlayerControllerNetwork player = SGPlayersManager.Instance.unetPlayers[ownerId].pNet;

            // Remote copies of the player have their queued input and result lists emptied. On the
            // local player's own machine the MainUI component is switched off instead.
            if (!player.isLocalPlayer)
            {
                player.GetComponent<CarUserControlNetwork>()._inputsList.Clear();
                player.GetComponent<CarUserControlNetwork>()._resultsList.Clear();
            }
            else
            {
                ManualSingletonMono<MainUI>.Instance.enabled = false;
            }

            // The coroutine runs on this component and not on the frozen player. It stops early if
            // this object is destroyed or deactivated, in which case EndFreeze never restores
            // anything.
            StartCoroutine(EndFreeze(player, duration));
        }
    }

    /// <summary>
    /// After the delay it restores the frozen player, but only if that object still exists and has
    /// an RCCCarControllerV2. The null check uses Unity's test for destroyed objects.
    /// </summary>
    IEnumerator EndFreeze(PlayerControllerNetwork player, float _timeDelay)
    {
        yield return new WaitForSeconds(_timeDelay);
        if (player != null && player.GetComponent<RCCCarControllerV2>() != null)
        {
            RCCCarControllerV2 carController = player.GetComponent<RCCCarControllerV2>();
            CarProperties data = player.GetComponent<CarProperties>();
            // A car that died during the freeze keeps its rigidbody kinematic. The input component
            // and the local UI are turned back on either way.
            if (!data.IsDie)
            {
                carController.rigid.isKinematic = false;
            }
            if (player != null)
            {
                player.GetComponent<CarUserControlNetwork>().enabled = true;
                if (player.isLocalPlayer)
                {
                    ManualSingletonMono<MainUI>.Instance.enabled = true;
                }
            }
        }
    }
    #endregion

    #region Onion-Skills
    /// <summary>
    /// Runs only on the server. Resources.LoadAll returns every BaseSkill under the folder, and the
    /// first Repair found is used. If there is none, repair is null and the next line throws
    /// NullReferenceException.
    /// </summary>
    [Command]
    public void CmdRepairSkill(float duration, float intervalTime, short intervalRestoreHP)
    {
        // The server heals by its own Repair asset, not by the amounts the client sends.
        Repair repair = (Repair)System.Array.Find(Resources.LoadAll<BaseSkill>("Ability/SupportSkill/"), r => r is Repair);
        StartCoroutine(RepairSkill_Coroutine(repair.duration, repair.intervalTime, repair.hpPerInterval));
    }

    /// <summary>
    /// Heals in fixed steps. The first heal is immediate, and timeDelay is checked before each
    /// heal. With duration 5, interval 1 and 20 HP per step, heals happen at 0, 1, 2, 3 and 4 s,
    /// for 100 HP in total. With an interval of 0, timeDelay never grows, and a heal happens each
    /// frame until the car dies or the component is gone.
    /// </summary>
    IEnumerator RepairSkill_Coroutine(float duration, float intervalTime, short intervalRestoreHP)
    {
        // One WaitForSeconds object is reused for every step, since the interval does not change
        // during the loop.
        WaitForSeconds waitSeconds = new WaitForSeconds(intervalTime);
        float timeDelay = 0;

        PlayerControllerNetwork carData = GetComponent<PlayerControllerNetwork>();

        while (carData != null && !carData.carProps.IsDie && timeDelay < duration)
        {
            // The new value is cast to short, with no upper limit applied here, so a sum above
            // 32767 wraps around. It is written through NetworkcurrentHP, then sent to clients
            // with CallRpcUpdateHP.
            carData.NetworkcurrentHP = (short)(carData.currentHP + intervalRestoreHP);
            carData.CallRpcUpdateHP(carData.currentHP);
            yield return waitSeconds;
            timeDelay += intervalTime;
        }
    }
    #endregion

    #region UNET ----------------------------------------------------------

    /// <summary>
    /// Hash ids that pick the handler for each Command, set once in the static constructor. Each
    /// CallCmd method writes one into its message so the server can find the matching InvokeCmd
    /// reader.
    /// </summary>
    private static int kCmdCmdFireSpiderMine;
    private static int kCmdCmdMineTarget;
    private static int kCmdCmdDestroySpiderMine;
    private static int kCmdCmdDestroyProximine;
    private static int kCmdCmdDestroyNapalmBomb;
    private static int kCmdCmdFireLaserBeam;
    private static int kCmdCmdStun;
    private static int kCmdCmdFreeze;
    private static int kCmdCmdActiveFrost;
    private static int kCmdCmdRepairSkill;
    /// <summary>
    /// Hash ids for the Rpcs, used the same way by the CallRpc writers and InvokeRpc readers. No
    /// Rpc exists for the repair skill.
    /// </summary>
    private static int kRpcRpcFireSpiderMine;
    private static int kRpcRpcMineTarget;
    private static int kRpcRpcDestroySpiderMine;
    private static int kRpcRpcDestroyProximine;
    private static int kRpcRpcDestroyNapalmBomb;
    private static int kRpcRpcFireLaserBeam;
    private static int kRpcRpcStun;
    private static int kRpcRpcFreeze;
    private static int kRpcRpcActiveFrost;

    /// <summary>
    /// Entry point the server uses for an incoming Command. It refuses to run when no server is
    /// active. Fields are read in the exact order CallCmdFireSpiderMine wrote them: string, packed
    /// id, vector, compressed rotation.
    /// </summary>
    protected static void InvokeCmdCmdFireSpiderMine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFireSpiderMine called on client.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).CmdFireSpiderMine(reader.ReadString(), reader.ReadPackedUInt32(), reader.ReadVector3(), Unity.GeneratedNetworkCode._ReadCompressedRotation_None(reader));
    }

    /// <summary>
    /// The index arrives as a packed unsigned int and is cast back to int. A negative index such as
    /// -1 travels as 4294967295 and comes back as -1.
    /// </summary>
    protected static void InvokeCmdCmdMineTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMineTarget called on client.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).CmdMineTarget((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the index and owner id in the same order CallCmdDestroySpiderMine writes them, with
    /// the same int round trip as CmdMineTarget.
    /// </summary>
    protected static void InvokeCmdCmdDestroySpiderMine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestroySpiderMine called on client.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).CmdDestroySpiderMine((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// The sender widened a byte, so the packed value fits in 0 to 255 and the byte cast keeps it
    /// intact.
    /// </summary>
    protected static void InvokeCmdCmdDestroyProximine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestroyProximine called on client.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).CmdDestroyProximine((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the byte index, then the owner id and the target id, in the order
    /// CallCmdDestroyNapalmBomb writes them.
    /// </summary>
    protected static void InvokeCmdCmdDestroyNapalmBomb(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestroyNapalmBomb called on client.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).CmdDestroyNapalmBomb((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// No fields are read, because the Command carries no arguments; the server works out the
    /// beam's position and direction itself.
    /// </summary>
    protected static void InvokeCmdCmdFireLaserBeam(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFireLaserBeam called on client.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).CmdFireLaserBeam();
    }

    /// <summary>
    /// Reads the player id as a packed unsigned int, then the duration as a raw float, matching
    /// CallCmdStun.
    /// </summary>
    protected static void InvokeCmdCmdStun(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdStun called on client.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).CmdStun(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    /// <summary>
    /// Same field layout as the stun Command: packed player id, then a float duration.
    /// </summary>
    protected static void InvokeCmdCmdFreeze(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFreeze called on client.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).CmdFreeze(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    /// <summary>
    /// Same field layout as the stun Command, passed to CmdActiveFrost.
    /// </summary>
    protected static void InvokeCmdCmdActiveFrost(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdActiveFrost called on client.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).CmdActiveFrost(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    /// <summary>
    /// Reads two floats and a packed value cast to short. A short of -5 is sent as 4294967291 and
    /// read back as -5, so negative amounts survive the round trip.
    /// </summary>
    protected static void InvokeCmdCmdRepairSkill(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRepairSkill called on client.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).CmdRepairSkill(reader.ReadSingle(), reader.ReadSingle(), (short)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Client-side entry for the spider mine Command. It refuses to run when no client is active.
    /// On a host it calls the Cmd directly without building a message. Otherwise it writes a zero
    /// short, the message type, the hash and this object's netId, then the arguments, which every
    /// CallCmd below does the same way.
    /// </summary>
    public void CallCmdFireSpiderMine(string strIndexs, uint pNetId, Vector3 position, CompressedRotation _compressedRotation)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFireSpiderMine called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdFireSpiderMine(strIndexs, pNetId, position, _compressedRotation);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdFireSpiderMine);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(strIndexs);
        networkWriter.WritePackedUInt32(pNetId);
        networkWriter.Write(position);
        Unity.GeneratedNetworkCode._WriteCompressedRotation_None(networkWriter, _compressedRotation);
        base.SendCommandInternal(networkWriter, 0, "CmdFireSpiderMine");
    }

    /// <summary>
    /// The int index is cast to uint for packing; InvokeCmdCmdMineTarget reverses the cast.
    /// </summary>
    public void CallCmdMineTarget(int idx, uint ownerId, uint targetID)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMineTarget called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdMineTarget(idx, ownerId, targetID);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdMineTarget);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idx);
        networkWriter.WritePackedUInt32(ownerId);
        networkWriter.WritePackedUInt32(targetID);
        base.SendCommandInternal(networkWriter, 0, "CmdMineTarget");
    }

    /// <summary>
    /// Writes the index and owner id, which InvokeCmdCmdDestroySpiderMine reads back in the same
    /// order.
    /// </summary>
    public void CallCmdDestroySpiderMine(int idx, uint ownerId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestroySpiderMine called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdDestroySpiderMine(idx, ownerId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdDestroySpiderMine);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idx);
        networkWriter.WritePackedUInt32(ownerId);
        base.SendCommandInternal(networkWriter, 0, "CmdDestroySpiderMine");
    }

    /// <summary>
    /// The byte index is widened to a packed unsigned int, so it takes one byte for small values.
    /// </summary>
    public void CallCmdDestroyProximine(byte idx, uint ownerId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestroyProximine called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdDestroyProximine(idx, ownerId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdDestroyProximine);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idx);
        networkWriter.WritePackedUInt32(ownerId);
        base.SendCommandInternal(networkWriter, 0, "CmdDestroyProximine");
    }

    /// <summary>
    /// Field order after the header is index, owner id, target id; changing it requires the same
    /// change in InvokeCmdCmdDestroyNapalmBomb.
    /// </summary>
    public void CallCmdDestroyNapalmBomb(byte idx, uint ownerId, uint targetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestroyNapalmBomb called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdDestroyNapalmBomb(idx, ownerId, targetId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdDestroyNapalmBomb);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idx);
        networkWriter.WritePackedUInt32(ownerId);
        networkWriter.WritePackedUInt32(targetId);
        base.SendCommandInternal(networkWriter, 0, "CmdDestroyNapalmBomb");
    }

    /// <summary>
    /// Only the header is written, because the server reads the car's state itself.
    /// </summary>
    public void CallCmdFireLaserBeam()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFireLaserBeam called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdFireLaserBeam();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdFireLaserBeam);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        base.SendCommandInternal(networkWriter, 0, "CmdFireLaserBeam");
    }

    /// <summary>
    /// The duration is written as a raw float so that ReadSingle on the server reads it back
    /// exactly.
    /// </summary>
    public void CallCmdStun(uint ownerId, float stunDuration)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdStun called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdStun(ownerId, stunDuration);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdStun);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(ownerId);
        networkWriter.Write(stunDuration);
        base.SendCommandInternal(networkWriter, 0, "CmdStun");
    }

    /// <summary>
    /// Same layout as CallCmdStun: packed player id, then the float duration.
    /// </summary>
    public void CallCmdFreeze(uint ownerId, float _duration)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFreeze called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdFreeze(ownerId, _duration);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdFreeze);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(ownerId);
        networkWriter.Write(_duration);
        base.SendCommandInternal(networkWriter, 0, "CmdFreeze");
    }

    /// <summary>
    /// Same layout as CallCmdStun, sent under the frost hash.
    /// </summary>
    public void CallCmdActiveFrost(uint ownerId, float duration)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdActiveFrost called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdActiveFrost(ownerId, duration);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdActiveFrost);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(ownerId);
        networkWriter.Write(duration);
        base.SendCommandInternal(networkWriter, 0, "CmdActiveFrost");
    }

    /// <summary>
    /// The short amount is cast to uint before packing, and InvokeCmdCmdRepairSkill casts it back
    /// to short.
    /// </summary>
    public void CallCmdRepairSkill(float duration, float intervalTime, short intervalRestoreHP)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRepairSkill called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdRepairSkill(duration, intervalTime, intervalRestoreHP);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdRepairSkill);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(duration);
        networkWriter.Write(intervalTime);
        networkWriter.WritePackedUInt32((uint)intervalRestoreHP);
        base.SendCommandInternal(networkWriter, 0, "CmdRepairSkill");
    }

    /// <summary>
    /// Entry point a client uses for an incoming Rpc. It refuses to run when no client is active.
    /// Fields are read in the same order CallRpcFireSpiderMine wrote them.
    /// </summary>
    protected static void InvokeRpcRpcFireSpiderMine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFireSpiderMine called on server.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).RpcFireSpiderMine(reader.ReadString(), reader.ReadPackedUInt32(), reader.ReadVector3(), Unity.GeneratedNetworkCode._ReadCompressedRotation_None(reader));
    }

    /// <summary>
    /// Reads the index with the int round trip, then the owner and target ids.
    /// </summary>
    protected static void InvokeRpcRpcMineTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMineTarget called on server.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).RpcMineTarget((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the index and owner id in the order CallRpcDestroySpiderMine writes them.
    /// </summary>
    protected static void InvokeRpcRpcDestroySpiderMine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDestroySpiderMine called on server.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).RpcDestroySpiderMine((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads a byte-range index and the owner id, matching CallRpcDestroyProximine.
    /// </summary>
    protected static void InvokeRpcRpcDestroyProximine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDestroyProximine called on server.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).RpcDestroyProximine((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the byte index, the owner id and the target id; a target id of 0 reaches
    /// RpcDestroyNapalmBomb as no target.
    /// </summary>
    protected static void InvokeRpcRpcDestroyNapalmBomb(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDestroyNapalmBomb called on server.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).RpcDestroyNapalmBomb((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// The two vectors are read as position first and then direction, matching
    /// CallRpcFireLaserBeam.
    /// </summary>
    protected static void InvokeRpcRpcFireLaserBeam(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFireLaserBeam called on server.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).RpcFireLaserBeam(reader.ReadVector3(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the packed player id and the float duration for RpcStun.
    /// </summary>
    protected static void InvokeRpcRpcStun(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStun called on server.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).RpcStun(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    /// <summary>
    /// Reads the packed player id and the float duration for RpcFreeze.
    /// </summary>
    protected static void InvokeRpcRpcFreeze(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFreeze called on server.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).RpcFreeze(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    /// <summary>
    /// Reads the packed player id and the float duration for RpcActiveFrost.
    /// </summary>
    protected static void InvokeRpcRpcActiveFrost(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcActiveFrost called on server.");
            return;
        }
        ((PlayerSkillCommands)(object)obj).RpcActiveFrost(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    /// <summary>
    /// Server-only writer for the spider mine Rpc. Unlike the CallCmd methods there is no
    /// direct-call branch, so the Rpc body only runs when the message arrives. The header uses
    /// MsgType.Rpc and the Rpc hash.
    /// </summary>
    public void CallRpcFireSpiderMine(string strIndexs, uint pNetId, Vector3 position, CompressedRotation _compressedRotation)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireSpiderMine called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcFireSpiderMine);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(strIndexs);
        networkWriter.WritePackedUInt32(pNetId);
        networkWriter.Write(position);
        Unity.GeneratedNetworkCode._WriteCompressedRotation_None(networkWriter, _compressedRotation);
        base.SendRPCInternal(networkWriter, 0, "RpcFireSpiderMine");
    }

    /// <summary>
    /// Writes the index as a packed unsigned int, then the owner and target ids.
    /// </summary>
    public void CallRpcMineTarget(int idx, uint ownerId, uint targetID)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMineTarget called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcMineTarget);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idx);
        networkWriter.WritePackedUInt32(ownerId);
        networkWriter.WritePackedUInt32(targetID);
        base.SendRPCInternal(networkWriter, 0, "RpcMineTarget");
    }

    /// <summary>
    /// Writes the index and owner id for RpcDestroySpiderMine.
    /// </summary>
    public void CallRpcDestroySpiderMine(int idx, uint ownerId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDestroySpiderMine called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcDestroySpiderMine);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idx);
        networkWriter.WritePackedUInt32(ownerId);
        base.SendRPCInternal(networkWriter, 0, "RpcDestroySpiderMine");
    }

    /// <summary>
    /// Writes the byte index, widened to a packed unsigned int, and the owner id.
    /// </summary>
    public void CallRpcDestroyProximine(byte idx, uint ownerId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDestroyProximine called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcDestroyProximine);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idx);
        networkWriter.WritePackedUInt32(ownerId);
        base.SendRPCInternal(networkWriter, 0, "RpcDestroyProximine");
    }

    /// <summary>
    /// Writes index, owner id and target id in the order InvokeRpcRpcDestroyNapalmBomb reads them.
    /// </summary>
    public void CallRpcDestroyNapalmBomb(byte idx, uint ownerId, uint targetId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDestroyNapalmBomb called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcDestroyNapalmBomb);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idx);
        networkWriter.WritePackedUInt32(ownerId);
        networkWriter.WritePackedUInt32(targetId);
        base.SendRPCInternal(networkWriter, 0, "RpcDestroyNapalmBomb");
    }

    /// <summary>
    /// Writes the start position and then the direction, both computed on the server in
    /// CmdFireLaserBeam.
    /// </summary>
    public void CallRpcFireLaserBeam(Vector3 pos, Vector3 dir)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireLaserBeam called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcFireLaserBeam);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(pos);
        networkWriter.Write(dir);
        base.SendRPCInternal(networkWriter, 0, "RpcFireLaserBeam");
    }

    /// <summary>
    /// Writes the player id and the duration for the stun effect.
    /// </summary>
    public void CallRpcStun(uint ownerId, float stunDuration)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStun called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcStun);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(ownerId);
        networkWriter.Write(stunDuration);
        base.SendRPCInternal(networkWriter, 0, "RpcStun");
    }

    /// <summary>
    /// Writes the player id and the duration for the freeze effect.
    /// </summary>
    public void CallRpcFreeze(uint ownerId, float _duration)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFreeze called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcFreeze);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(ownerId);
        networkWriter.Write(_duration);
        base.SendRPCInternal(networkWriter, 0, "RpcFreeze");
    }

    /// <summary>
    /// Writes the player id and the duration for the frost effect.
    /// </summary>
    public void CallRpcActiveFrost(uint ownerId, float duration)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcActiveFrost called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcActiveFrost);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(ownerId);
        networkWriter.Write(duration);
        base.SendRPCInternal(networkWriter, 0, "RpcActiveFrost");
    }

    /// <summary>
    /// Matches the sendInterval given in the NetworkSettings attribute on the class.
    /// </summary>
    public override float GetNetworkSendInterval()
    {
        return 0.05f;
    }

    /// <summary>
    /// Runs once, before the type is first used. It binds 10 Command hashes and 9 Rpc hashes to
    /// their Invoke readers. A hash changed here but not matched on the other side leaves messages
    /// with no handler.
    /// </summary>
    static PlayerSkillCommands()
    {
        kCmdCmdFireSpiderMine = 1618193223;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdFireSpiderMine, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdFireSpiderMine));
        kCmdCmdMineTarget = 1922013439;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdMineTarget, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdMineTarget));
        kCmdCmdDestroySpiderMine = 553656235;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdDestroySpiderMine, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDestroySpiderMine));
        kCmdCmdDestroyProximine = 879164976;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdDestroyProximine, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDestroyProximine));
        kCmdCmdDestroyNapalmBomb = 1856536504;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdDestroyNapalmBomb, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDestroyNapalmBomb));
        kCmdCmdFireLaserBeam = -432541457;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdFireLaserBeam, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdFireLaserBeam));
        kCmdCmdStun = -740781159;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdStun, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdStun));
        kCmdCmdFreeze = -1733035430;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdFreeze, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdFreeze));
        kCmdCmdActiveFrost = 1988434019;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdActiveFrost, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdActiveFrost));
        kCmdCmdRepairSkill = -1606023551;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdRepairSkill, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdRepairSkill));
        kRpcRpcFireSpiderMine = -113076252;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcFireSpiderMine, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcFireSpiderMine));
        kRpcRpcMineTarget = -1807404532;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcMineTarget, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcMineTarget));
        kRpcRpcDestroySpiderMine = 629937070;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcDestroySpiderMine, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDestroySpiderMine));
        kRpcRpcDestroyProximine = -1857326129;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcDestroyProximine, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDestroyProximine));
        kRpcRpcDestroyNapalmBomb = 1943696297;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcDestroyNapalmBomb, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDestroyNapalmBomb));
        kRpcRpcFireLaserBeam = -478018926;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcFireLaserBeam, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcFireLaserBeam));
        kRpcRpcStun = 1335324826;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcStun, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcStun));
        kRpcRpcFreeze = 1124832585;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcFreeze, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcFreeze));
        kRpcRpcActiveFrost = -2096038434;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcActiveFrost, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcActiveFrost));
        // Registers this behaviour by name with NetworkCRC, with channel 0, so UNet can compare
        // the script sets between server and client.
        NetworkCRC.RegisterBehaviour("PlayerSkillCommands", 0);
    }
    #endregion
}
