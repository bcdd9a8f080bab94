/*
 * Converts the game's network data to and from UNET byte streams. Each type has a writer that
 * appends its fields to a NetworkWriter and a reader that pulls them back from a NetworkReader in
 * exactly the same order. Composite types reuse smaller ones: car sync snapshots embed the
 * rotation codec, and player properties embed the chip-array codec. Arrays and synced lists are
 * sent as a 16-bit count followed by their items. Nothing is tagged on the wire, so any change to
 * one side's field order or encoding must also be made to its partner.
 */
namespace Unity
{
    using System.Runtime.InteropServices;
    using UnityEngine;
    using UnityEngine.Networking;

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    public class GeneratedNetworkCode
    {
        /// <summary>
        /// Reads maxIndex, a, b and c as packed unsigned integers in that order and narrows each
        /// back to its field type; this order must match the writer below.
        /// </summary>
        public static CompressedRotation _ReadCompressedRotation_None(NetworkReader reader)
        {
            return new CompressedRotation { maxIndex=(byte) reader.ReadPackedUInt32(), a=(short) ((short) reader.ReadPackedUInt32()), b=(short) ((short) reader.ReadPackedUInt32()), c=(short) ((short) reader.ReadPackedUInt32()) };
        }

        public static void _WriteCompressedRotation_None(NetworkWriter writer, CompressedRotation value)
        {
            writer.WritePackedUInt32(value.maxIndex);
            // Signed shorts go out through uint, so a component of -1 becomes 0xFFFFFFFF on the
            // wire and the short cast on read truncates it back to -1; negatives therefore take
            // the largest packed size.
            writer.WritePackedUInt32((uint) value.a);
            writer.WritePackedUInt32((uint) value.b);
            writer.WritePackedUInt32((uint) value.c);
        }

        /// <summary>
        /// Snapshot layout is position as a raw Vector3, then the nested compressed rotation, then
        /// the forward and sides inputs as packed values, then the timestamp as a float.
        /// </summary>
        public static void _WriteSyncResults_CarUserControlNetwork(NetworkWriter writer, CarUserControlNetwork.SyncResults value)
        {
            writer.Write(value.position);
            _WriteCompressedRotation_None(writer, value.compressedRotation);
            writer.WritePackedUInt32((uint) value.forward);
            writer.WritePackedUInt32((uint) value.sides);
            writer.Write(value.timeStamp);
        }

        /// <summary>
        /// Mirrors the writer's order. forward and sides come back through an sbyte cast, so -1
        /// sent as 0xFFFFFFFF returns as -1, and only -128..127 round-trip intact.
        /// </summary>
        public static CarUserControlNetwork.SyncResults _ReadSyncResults_CarUserControlNetwork(NetworkReader reader)
        {
            return new CarUserControlNetwork.SyncResults { position=reader.ReadVector3(), compressedRotation=_ReadCompressedRotation_None(reader), forward=(sbyte) ((sbyte) reader.ReadPackedUInt32()), sides=(sbyte) ((sbyte) reader.ReadPackedUInt32()), timeStamp=reader.ReadSingle() };
        }

        /// <summary>
        /// Reads a 16-bit item count, empties the passed list and refills it in place with the
        /// list's own DeserializeItem, so the caller's instance ends up holding exactly the
        /// received items.
        /// </summary>
        public static void _ReadStructTeamNetworkStartPos_MainGameObserver(NetworkReader reader, MainGameObserver.TeamNetworkStartPos instance)
        {
            ushort num = reader.ReadUInt16();
            instance.Clear();
            for (ushort i = 0; i < num; i++)
            {
                instance.AddInternal(instance.DeserializeItem(reader));
            }
        }

        /// <summary>
        /// Writes the current Count as a 16-bit prefix, then each item through the list's
        /// SerializeItem in index order, matching the reader above.
        /// </summary>
        public static void _WriteStructTeamNetworkStartPos_MainGameObserver(NetworkWriter writer, MainGameObserver.TeamNetworkStartPos value)
        {
            ushort count = value.Count;
            writer.Write(count);
            for (ushort i = 0; i < count; i++)
            {
                value.SerializeItem(writer, value.GetItem(i));
            }
        }

        /// <summary>
        /// Room layout is name and comment strings, the password flag, player limit, host address
        /// string, host port and connection id; _ReadRoom_MasterMsgTypes reads the same sequence.
        /// </summary>
        public static void _WriteRoom_MasterMsgTypes(NetworkWriter writer, MasterMsgTypes.Room value)
        {
            writer.Write(value.name);
            writer.Write(value.comment);
            writer.Write(value.passwordProtected);
            writer.WritePackedUInt32((uint) value.playerLimit);
            writer.Write(value.hostIp);
            writer.WritePackedUInt32((uint) value.hostPort);
            writer.WritePackedUInt32((uint) value.connectionId);
        }

        public static void _WriteArrayRoom_None(NetworkWriter writer, MasterMsgTypes.Room[] value)
        {
            // A null array is sent as a zero count, and the reader turns a zero count into an
            // empty array, so null and empty arrays both arrive as empty.
            if (value == null)
            {
                writer.Write((ushort) 0);
            }
            else
            {
                ushort length = (ushort) value.Length;
                writer.Write(length);
                for (ushort i = 0; i < value.Length; i++)
                {
                    _WriteRoom_MasterMsgTypes(writer, value[i]);
                }
            }
        }

        public static MasterMsgTypes.Room _ReadRoom_MasterMsgTypes(NetworkReader reader)
        {
            return new MasterMsgTypes.Room { name=reader.ReadString(), comment=reader.ReadString(), passwordProtected=reader.ReadBoolean(), playerLimit=(int) reader.ReadPackedUInt32(), hostIp=reader.ReadString(), hostPort=(int) reader.ReadPackedUInt32(), connectionId=(int) reader.ReadPackedUInt32() };
        }

        /// <summary>
        /// Reads the 16-bit count, then that many rooms in sequence; a count of zero returns a new
        /// empty array rather than null.
        /// </summary>
        public static MasterMsgTypes.Room[] _ReadArrayRoom_None(NetworkReader reader)
        {
            int length = reader.ReadUInt16();
            if (length == 0)
            {
                return new MasterMsgTypes.Room[0];
            }
            MasterMsgTypes.Room[] roomArray = new MasterMsgTypes.Room[length];
            for (int i = 0; i < length; i++)
            {
                MasterMsgTypes.Room room = roomArray[i] = _ReadRoom_MasterMsgTypes(reader);
            }
            return roomArray;
        }

        /// <summary>
        /// A chip is two packed ints, id first and then level.
        /// </summary>
        public static void _WriteCarChipPlayerPrefab_None(NetworkWriter writer, CarChipPlayerPrefab value)
        {
            writer.WritePackedUInt32((uint) value.chipID);
            writer.WritePackedUInt32((uint) value.chipLevel);
        }

        /// <summary>
        /// Uses the same count-then-items format as the room array, including a zero count for
        /// null.
        /// </summary>
        public static void _WriteArrayCarChipPlayerPrefab_None(NetworkWriter writer, CarChipPlayerPrefab[] value)
        {
            if (value == null)
            {
                writer.Write((ushort) 0);
            }
            else
            {
                ushort length = (ushort) value.Length;
                writer.Write(length);
                for (ushort i = 0; i < value.Length; i++)
                {
                    _WriteCarChipPlayerPrefab_None(writer, value[i]);
                }
            }
        }

        /// <summary>
        /// Fields are written one by one and end with the chip array, whose own count prefix tells
        /// the reader where the profile stops.
        /// </summary>
        public static void _WritePlayerPrefabProperties_None(NetworkWriter writer, PlayerPrefabProperties value)
        {
            writer.WritePackedUInt32((uint) value.prefabIndex);
            writer.WritePackedUInt32((uint) value.team);
            writer.WritePackedUInt32((uint) value.slotId);
            writer.WritePackedUInt32(value.unetId);
            writer.Write(value.nickname);
            writer.Write(value.uid);
            writer.WritePackedUInt32((uint) value.skinId);
            writer.WritePackedUInt32((uint) value.countKilled);
            writer.WritePackedUInt32((uint) value.countDead);
            writer.WritePackedUInt32((uint) value.countAssist);
            writer.WritePackedUInt32((uint) value.idSkillSupport);
            writer.WritePackedUInt32((uint) value.maxKillStreak);
            // timeStart and the counters above are read back as ushort, so their usable range on
            // the wire is 0..65535.
            writer.WritePackedUInt32((uint) value.timeStart);
            writer.Write(value.playerSkill);
            writer.Write(value.playerChip);
            _WriteArrayCarChipPlayerPrefab_None(writer, value.arrCarChip);
        }

        /// <summary>
        /// Reconnect state is the three counters, start time, current HP and maximum HP as packed
        /// values, then pos and rot as raw Vector3s.
        /// </summary>
        public static void _WritePlayerReconnectData_None(NetworkWriter writer, PlayerReconnectData value)
        {
            writer.WritePackedUInt32((uint) value.countKilled);
            writer.WritePackedUInt32((uint) value.countDead);
            writer.WritePackedUInt32((uint) value.countAssist);
            writer.WritePackedUInt32((uint) value.timeStart);
            writer.WritePackedUInt32((uint) value.currentHP);
            writer.WritePackedUInt32((uint) value.maxHP);
            writer.Write(value.pos);
            writer.Write(value.rot);
        }

        public static CarChipPlayerPrefab _ReadCarChipPlayerPrefab_None(NetworkReader reader)
        {
            return new CarChipPlayerPrefab { chipID=(int) reader.ReadPackedUInt32(), chipLevel=(int) reader.ReadPackedUInt32() };
        }

        public static CarChipPlayerPrefab[] _ReadArrayCarChipPlayerPrefab_None(NetworkReader reader)
        {
            int length = reader.ReadUInt16();
            if (length == 0)
            {
                return new CarChipPlayerPrefab[0];
            }
            CarChipPlayerPrefab[] prefabArray = new CarChipPlayerPrefab[length];
            for (int i = 0; i < length; i++)
            {
                CarChipPlayerPrefab prefab = prefabArray[i] = _ReadCarChipPlayerPrefab_None(reader);
            }
            return prefabArray;
        }

        /// <summary>
        /// Reads fields in the writer's order and narrows each packed value to its field type; the
        /// chip array is read last through its own length-prefixed reader.
        /// </summary>
        public static PlayerPrefabProperties _ReadPlayerPrefabProperties_None(NetworkReader reader)
        {
            return new PlayerPrefabProperties { prefabIndex=(short) ((short) reader.ReadPackedUInt32()), team=(byte) reader.ReadPackedUInt32(), slotId=(byte) reader.ReadPackedUInt32(), unetId=reader.ReadPackedUInt32(), nickname=reader.ReadString(), uid=reader.ReadString(), skinId=(int) reader.ReadPackedUInt32(), countKilled=(ushort) reader.ReadPackedUInt32(), countDead=(ushort) reader.ReadPackedUInt32(), countAssist=(ushort) reader.ReadPackedUInt32(), idSkillSupport=(ushort) reader.ReadPackedUInt32(), maxKillStreak=(ushort) reader.ReadPackedUInt32(), timeStart=(ushort) reader.ReadPackedUInt32(), playerSkill=reader.ReadString(), playerChip=reader.ReadString(), arrCarChip=_ReadArrayCarChipPlayerPrefab_None(reader) };
        }

        /// <summary>
        /// HP values come back through a short cast, giving a range of -32768..32767, and rot is
        /// read as a Vector3 just like pos.
        /// </summary>
        public static PlayerReconnectData _ReadPlayerReconnectData_None(NetworkReader reader)
        {
            return new PlayerReconnectData { countKilled=(ushort) reader.ReadPackedUInt32(), countDead=(ushort) reader.ReadPackedUInt32(), countAssist=(ushort) reader.ReadPackedUInt32(), timeStart=(ushort) reader.ReadPackedUInt32(), currentHP=(short) reader.ReadPackedUInt32(), maxHP=(short) reader.ReadPackedUInt32(), pos=reader.ReadVector3(), rot=reader.ReadVector3() };
        }

        /// <summary>
        /// Applies the same count, clear and refill procedure as the start-position list to the
        /// synced weapon list.
        /// </summary>
        public static void _ReadStructSyncWeapons_PlayerControllerNetwork(NetworkReader reader, PlayerControllerNetwork.SyncWeapons instance)
        {
            ushort num = reader.ReadUInt16();
            instance.Clear();
            for (ushort i = 0; i < num; i++)
            {
                instance.AddInternal(instance.DeserializeItem(reader));
            }
        }

        /// <summary>
        /// Writes a count prefix, then each weapon item through SerializeItem; this must stay in
        /// step with the reader above.
        /// </summary>
        public static void _WriteStructSyncWeapons_PlayerControllerNetwork(NetworkWriter writer, PlayerControllerNetwork.SyncWeapons value)
        {
            ushort count = value.Count;
            writer.Write(count);
            for (ushort i = 0; i < count; i++)
            {
                value.SerializeItem(writer, value.GetItem(i));
            }
        }
    }
}
