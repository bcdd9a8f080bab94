/*
 * Keeps the car's shared synced state in eight fields and moves it over UNET. Each Network* setter
 * stores a new value and raises that field's dirty bit. OnSerialize then writes either every field
 * or a mask followed by the flagged fields, and OnDeserialize reads them back in the same order,
 * so the two orders must stay identical. Awake caches the car's components, which AddGunItemPrefab
 * needs.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Base of the networked car (PlayerControllerNetwork), the online counterpart of BaseController: the
/// car's components, found in Awake, and the synced state every car shares (network id, team, room
/// slot, HP, guard and the HP kept for a reconnect). The weaver-style part below (Network* setters,
/// OnSerialize/OnDeserialize) uses dirty bits 1-128; PlayerControllerNetwork's own sync vars start at 256.
/// </summary>
public class BaseControllerNetwork : NetworkBehaviour
{
    [HideInInspector]
    public CarProperties carProps;
    [HideInInspector]
    public CarEventHandler carEvent;

    /// <summary>
    /// These are filled in Awake; an override of Awake that does not call this one leaves them
    /// null.
    /// </summary>
    protected Transform trans;
    protected RCCCarControllerV2 carController;
    protected CarUserControlNetwork carUserControl;

    /// <summary>
    /// Assigning a sync field directly changes it only locally: no dirty bit is set, so the value
    /// is not sent. Changes meant to reach clients go through the matching Network* property.
    /// </summary>
    [SyncVar]
    [HideInInspector]
    public uint unetId;
    [SyncVar]
    [HideInInspector]
    public byte team;
    [SyncVar]
    [HideInInspector]
    public byte slotId;
    /// <summary>
    /// The HP values are kept as short but sent as a packed uint: a negative value such as -5
    /// becomes 4294967291 on the wire, and the Int16 cast in OnDeserialize turns it back into -5.
    /// </summary>
    [SyncVar]
    [HideInInspector]
    public short currentHP;
    [SyncVar]
    [HideInInspector]
    public short maxHP;
    [SyncVar]
    [HideInInspector]
    public short guard;
    [SyncVar]
    [HideInInspector]
    public short reconnectCurrentHP;
    [SyncVar]
    [HideInInspector]
    public short reconnectMaxHP;

    protected virtual void Awake()
    {
        this.trans = this.transform;
        this.carProps = this.GetComponent<CarProperties>();
        this.carEvent = this.GetComponent<CarEventHandler>();
        this.carController = this.GetComponent<RCCCarControllerV2>();
        this.carUserControl = this.GetComponent<CarUserControlNetwork>();
    }

    /// <summary>
    /// Gives the car's gunner the weapon item gunName with amount ammo, owned by this car. Returns the
    /// slot it went to (0-1 weapons, 2 and up grenades) or -1 when no slot is free or the gun is unknown.
    /// </summary>
    public int AddGunItemPrefab(string gunName, ushort amount)
    {
        // This needs Awake to have found a CarProperties with a gunner. The owner id passed on is
        // whatever unetId holds at the time of the call.
        return this.carProps.gunner.AddGunByItemName(gunName, this.unetId, amount);
    }

    #region UNET ----------------------------------------------------------

    /// <summary>
    /// Each setter uses one bit, a power of two in field order from 1 to 128. OnSerialize tests the
    /// same bits and OnDeserialize reads them, so a bit changed here must also be changed in both
    /// of those methods.
    /// </summary>
    public UInt32 NetworkunetId
    {
        get
        {
            return this.unetId;
        }
        [param: In]
        set
        {
            // SetSyncVar stores the value and sets the dirty bit only when the value differs from
            // the current one, so writing an unchanged value sends nothing.
            this.SetSyncVar<UInt32>(value, ref this.unetId, 1u);
        }
    }

    public Byte Networkteam
    {
        get
        {
            return this.team;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Byte>(value, ref this.team, 2u);
        }
    }

    public Byte NetworkslotId
    {
        get
        {
            return this.slotId;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Byte>(value, ref this.slotId, 4u);
        }
    }

    public Int16 NetworkcurrentHP
    {
        get
        {
            return this.currentHP;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Int16>(value, ref this.currentHP, 8u);
        }
    }

    public Int16 NetworkmaxHP
    {
        get
        {
            return this.maxHP;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Int16>(value, ref this.maxHP, 16u);
        }
    }

    public Int16 Networkguard
    {
        get
        {
            return this.guard;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Int16>(value, ref this.guard, 32u);
        }
    }

    public Int16 NetworkreconnectCurrentHP
    {
        get
        {
            return this.reconnectCurrentHP;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Int16>(value, ref this.reconnectCurrentHP, 64u);
        }
    }

    public Int16 NetworkreconnectMaxHP
    {
        get
        {
            return this.reconnectMaxHP;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Int16>(value, ref this.reconnectMaxHP, 128u);
        }
    }

    static BaseControllerNetwork()
    {
        // Adds this script's name to UNET's NetworkCRC table, which client and server compare to
        // check that they share the same networked scripts.
        NetworkCRC.RegisterBehaviour("BaseControllerNetwork", 0);
    }

    /// <summary>
    /// On forceAll (the full state, as on spawn), all eight values go out in field order with no
    /// mask, and the method returns true. Otherwise the current dirty mask is written once, just
    /// before the first changed value, followed by each changed value in bit order. For example,
    /// with team and currentHP changed, the mask is 2|8 = 10 and the stream is 10, team, currentHP.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool flag;
        if (forceAll)
        {
            writer.WritePackedUInt32(this.unetId);
            writer.WritePackedUInt32((uint)this.team);
            writer.WritePackedUInt32((uint)this.slotId);
            writer.WritePackedUInt32((uint)this.currentHP);
            writer.WritePackedUInt32((uint)this.maxHP);
            writer.WritePackedUInt32((uint)this.guard);
            writer.WritePackedUInt32((uint)this.reconnectCurrentHP);
            writer.WritePackedUInt32((uint)this.reconnectMaxHP);
            return true;
        }
        flag = false;
        if ((base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!flag)
            {
                // The whole mask goes out, so any bits above 128 set for a subclass travel in it
                // as well.
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32(this.unetId);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.team);
        }
        if ((base.syncVarDirtyBits & 4u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.slotId);
        }
        if ((base.syncVarDirtyBits & 8u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.currentHP);
        }
        if ((base.syncVarDirtyBits & 16u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.maxHP);
        }
        if ((base.syncVarDirtyBits & 32u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.guard);
        }
        if ((base.syncVarDirtyBits & 64u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.reconnectCurrentHP);
        }
        if ((base.syncVarDirtyBits & 128u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.reconnectMaxHP);
        }
        // When nothing is flagged, the mask 0 is still written, because OnDeserialize always reads
        // a mask first. The false result reports that no field changed.
        if (!flag)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return flag;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        // Mirrors the forceAll branch of OnSerialize: eight values in the same order, with no
        // mask.
        if (initialState)
        {
            this.unetId = reader.ReadPackedUInt32();
            // The casts keep the low bits, which round-trips values that were written from the
            // same byte or short field.
            this.team = (Byte)reader.ReadPackedUInt32();
            this.slotId = (Byte)reader.ReadPackedUInt32();
            this.currentHP = (Int16)reader.ReadPackedUInt32();
            this.maxHP = (Int16)reader.ReadPackedUInt32();
            this.guard = (Int16)reader.ReadPackedUInt32();
            this.reconnectCurrentHP = (Int16)reader.ReadPackedUInt32();
            this.reconnectMaxHP = (Int16)reader.ReadPackedUInt32();
            return;
        }
        // Bits above 128 are not read here. Only the fields whose bits are set follow, in the
        // order OnSerialize wrote them.
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0)
        {
            this.unetId = reader.ReadPackedUInt32();
        }
        if ((num & 2) != 0)
        {
            this.team = (Byte)reader.ReadPackedUInt32();
        }
        if ((num & 4) != 0)
        {
            this.slotId = (Byte)reader.ReadPackedUInt32();
        }
        if ((num & 8) != 0)
        {
            this.currentHP = (Int16)reader.ReadPackedUInt32();
        }
        if ((num & 16) != 0)
        {
            this.maxHP = (Int16)reader.ReadPackedUInt32();
        }
        if ((num & 32) != 0)
        {
            this.guard = (Int16)reader.ReadPackedUInt32();
        }
        if ((num & 64) != 0)
        {
            this.reconnectCurrentHP = (Int16)reader.ReadPackedUInt32();
        }
        if ((num & 128) != 0)
        {
            this.reconnectMaxHP = (Int16)reader.ReadPackedUInt32();
        }
    }
    #endregion
}
