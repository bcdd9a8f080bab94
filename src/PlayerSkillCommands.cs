using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

// khởi tạo kết nối
// kế thừa các hàm của unity network
[NetworkSettings(channel = 0, sendInterval = 0.05f)]
public class PlayerSkillCommands : NetworkBehaviour
{
    #region spider mine
    [Command]
    public void CmdFireSpiderMine(string strIndexs, uint pNetId, Vector3 position, CompressedRotation _compressedRotation)
    {
        this.RpcFireSpiderMine(strIndexs, pNetId, position, _compressedRotation);
    }

    [ClientRpc]
    public void RpcFireSpiderMine(string strIndexs, uint pNetId, Vector3 position, CompressedRotation _compressedRotation)
    {
        string[] strArr = strIndexs.Split('_');

        if (SGPlayersManager.Instance.unetPlayers.ContainsKey(pNetId))
        {
            for (int i = 0; i < strArr.Length; i++)
            {
                HummerSpecialSkill motorSkill = (HummerSpecialSkill)SGPlayersManager.Instance.unetPlayers[pNetId].pNet.carProps.gunner.specialSkill;
                motorSkill.FireTriGrenade(position, DataCompression.ReadCompressedRotation(_compressedRotation).eulerAngles, "SpiderMine_" + pNetId + "_" + strArr[i] + "_" + i);
            }
        }
    }

    [Command]
    public void CmdMineTarget(int idx, uint ownerId, uint targetID)
    {
        this.RpcMineTarget(idx, ownerId, targetID);
    }

    [ClientRpc]
    public void RpcMineTarget(int idx, uint ownerId, uint targetID)
    {
        GameObject projectile = GameObject.Find("SpiderMine_" + ownerId + "_" + idx);
        if (projectile != null)
        {
            SpiderMine spiderMine = projectile.GetComponent<SpiderMine>();
            if (SGPlayersManager.Instance.unetPlayers.ContainsKey(targetID))
            {
                projectile.GetComponent<BaseProjectile>().Target = SGPlayersManager.Instance.unetPlayers[targetID].pNet.transform;
            }

            if (spiderMine.anim != null)
            {
                spiderMine.anim.Play("awake");
                spiderMine.anim["awake"].time = 0;
                spiderMine.anim.Blend("awake", 0, 0.5f);
                spiderMine.anim.Blend("forward", 1, 0.3f);
                AnimationState forwardState = spiderMine.anim["forward"];
                forwardState.speed = spiderMine.speed;
            }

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
        this.RpcDestroySpiderMine(idx, ownerId);
    }

    [ClientRpc]
    public void RpcDestroySpiderMine(int idx, uint ownerId)
    {
        GameObject spiderMine = GameObject.Find("SpiderMine_" + ownerId + "_" + idx);
        if (spiderMine != null)
        {
            spiderMine.GetComponent<SpiderMine>().BurstSpiderMine();
        }
    }

    [Command]
    public void CmdDestroyProximine(byte idx, uint ownerId)
    {
        this.RpcDestroyProximine(idx, ownerId);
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
        this.RpcDestroyNapalmBomb(idx, ownerId, targetId);
    }

    [ClientRpc]
    public void RpcDestroyNapalmBomb(byte idx, uint ownerId, uint targetId)
    {
        GameObject projectile = GameObject.Find("NapalmBomb_" + ownerId + "_" + idx);
        if (projectile != null)
        {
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
        CarProperties carData = GetComponent<BaseControllerNetwork>().carProps;
        if (carData.IsDie)
        {
            return;
        }

        RpcFireLaserBeam(carData.gunner.specialSkill.transform.position, transform.rotation.eulerAngles);
    }
    [ClientRpc]
    public void RpcFireLaserBeam(Vector3 pos, Vector3 dir)
    {
        MotorSpecialSkill motorSkill = (MotorSpecialSkill)GetComponent<BaseControllerNetwork>().carProps.gunner.specialSkill;
        motorSkill.ActiveLaserBeam(pos, dir);
    }


    #endregion

    #region Tesla false 2
    [Command]
    public void CmdStun(uint ownerId, float stunDuration)
    {
        this.RpcStun(ownerId, stunDuration);
    }

    [ClientRpc]
    public void RpcStun(uint ownerId, float stunDuration)
    {
        if (SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerId))
        {
            PlayerControllerNetwork player = SGPlayersManager.Instance.unetPlayers[ownerId].pNet;
            StunEffect statusEffect = Instantiate(Resources.Load("Ability/StatusEffect/StunTesla")) as StunEffect;
            statusEffect.duration = stunDuration;
            player.carProps.statusEffectManager.AddEffect(statusEffect, SGPlayersManager.Instance.unetPlayers[ownerId].pNet.gameObject);
        }
    }
    #endregion

    #region freeze grenade false 3

    [Command]
    public void CmdFreeze(uint ownerId, float _duration)
    {
        this.RpcFreeze(ownerId, _duration);
    }

    [ClientRpc]
    public void RpcFreeze(uint ownerId, float _duration)
    {
        if (SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerId))
        {
            PlayerControllerNetwork player = SGPlayersManager.Instance.unetPlayers[ownerId].pNet;
            FreezeEffect statusEffect = Instantiate(Resources.Load<FreezeEffect>("Ability/StatusEffect/Freeze")) as FreezeEffect;
            statusEffect.duration = _duration;
            player.carProps.statusEffectManager.AddEffect(statusEffect, SGPlayersManager.Instance.unetPlayers[ownerId].pNet.gameObject);
        }
    }
    #endregion

    #region freeze false 4
    [Command]
    public void CmdActiveFrost(uint ownerId, float duration)
    {
        this.RpcActiveFrost(ownerId, duration);
    }
    [ClientRpc]
    public void RpcActiveFrost(uint ownerId, float duration)
    {
        if (SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerId))
        {
            PlayerControllerNetwork player = SGPlayersManager.Instance.unetPlayers[ownerId].pNet;

            if (!player.isLocalPlayer)
            {
                player.GetComponent<CarUserControlNetwork>()._inputsList.Clear();
                player.GetComponent<CarUserControlNetwork>()._resultsList.Clear();
            }
            else
            {
                ManualSingletonMono<MainUI>.Instance.enabled = false;
            }

            StartCoroutine(EndFreeze(player, duration));
        }
    }

    IEnumerator EndFreeze(PlayerControllerNetwork player, float _timeDelay)
    {
        yield return new WaitForSeconds(_timeDelay);
        if (player != null && player.GetComponent<RCCCarControllerV2>() != null)
        {
            RCCCarControllerV2 carController = player.GetComponent<RCCCarControllerV2>();
            CarProperties data = player.GetComponent<CarProperties>();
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
    [Command]
    public void CmdRepairSkill(float duration, float intervalTime, short intervalRestoreHP)
    {
        StartCoroutine(RepairSkill_Coroutine(duration, intervalTime, intervalRestoreHP));
    }

    IEnumerator RepairSkill_Coroutine(float duration, float intervalTime, short intervalRestoreHP)
    {
        WaitForSeconds waitSeconds = new WaitForSeconds(intervalTime);
        float timeDelay = 0;

        PlayerControllerNetwork carData = GetComponent<PlayerControllerNetwork>();

        while (carData != null && !carData.carProps.IsDie && timeDelay < duration)
        {
            carData.NetworkcurrentHP = (short)(carData.currentHP + intervalRestoreHP);
            carData.CallRpcUpdateHP(carData.currentHP);
            yield return waitSeconds;
            timeDelay += intervalTime;
        }
    }
    #endregion
}
