// The game's wire formats: the UNet codecs of Unity/GeneratedNetworkCode.cs (through the messages
// that carry them) and the rotation compression of car snapshots.
using System;
using System.Collections.Generic;
using Unity;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    public class CodecTests
    {
        /// <summary>
        /// Each object[] yielded here supplies the single argument of one theory case.
        /// </summary>
        public static IEnumerable<object[]> PrefabMessages()
        {
            // A car at the top of every range the fields are read back in.
            yield return new object[] { new MsgTypes.PlayerPrefabMsg
            {
                // This message puts values at the ends of their ranges: unetId above int's range,
                // 65535 counts, 32767 max HP, negative HP, a non-ASCII nickname and two car chips.
                controllerID = -1,
                playerProps = new PlayerPrefabProperties
                {
                    prefabIndex = 9, team = 1, slotId = 255, unetId = 4000000000, nickname = "Tài xế 9", uid = "g-1",
                    skinId = 30, countKilled = 65535, countDead = 300, countAssist = 7, idSkillSupport = 3,
                    maxKillStreak = 12, timeStart = 600, playerSkill = "1:3-6:2", playerChip = "100001:2;",
                    arrCarChip = new[] { new CarChipPlayerPrefab { chipID = 100001, chipLevel = 2 }, new CarChipPlayerPrefab { chipID = 300009, chipLevel = 3 } }
                },
                playerReconnectData = new PlayerReconnectData
                {
                    countKilled = 4, countDead = 65535, countAssist = 1, timeStart = 90, currentHP = -20, maxHP = 32767,
                    pos = new Vector3(-12.5f, 0.25f, 300f), rot = new Vector3(0f, 270f, -0.5f)
                }
            } };
            // A new player: no strings and no chips yet; they come back empty, and what follows still reads.
            yield return new object[] { new MsgTypes.PlayerPrefabMsg
            {
                // The strings and arrCarChip are left null here.
                controllerID = 0,
                playerReconnectData = new PlayerReconnectData { currentHP = 1000, maxHP = 1000, pos = Vector3.one }
            } };
        }

        [Theory]
        [MemberData(nameof(PrefabMessages))]
        public void APlayerPrefabMessageComesBackAsItWasSent(MsgTypes.PlayerPrefabMsg sent)
        {
            NetworkWriter writer = new NetworkWriter();
            sent.Serialize(writer);
            NetworkReader reader = new NetworkReader(writer.ToArray());
            MsgTypes.PlayerPrefabMsg got = new MsgTypes.PlayerPrefabMsg();
            // The message is read back from exactly the bytes that were written, into a fresh
            // message.
            got.Deserialize(reader);

            // All bytes consumed shows that the writer and reader agree on how much each field
            // takes.
            Assert.Equal(reader.Length, (int)reader.Position);
            Assert.Equal(sent.controllerID, got.controllerID);
            PlayerPrefabProperties expected = sent.playerProps;
            // Null strings and a null chip array come back empty, so the expectation is normalized
            // before comparing.
            expected.nickname = expected.nickname ?? "";
            expected.uid = expected.uid ?? "";
            expected.playerSkill = expected.playerSkill ?? "";
            expected.playerChip = expected.playerChip ?? "";
            expected.arrCarChip = expected.arrCarChip ?? new CarChipPlayerPrefab[0];
            // The chip array is compared element by element first. The received array is then put
            // into the expectation, so the comparison of the whole value checks the other fields
            // without depending on how arrays compare there.
            Assert.Equal(expected.arrCarChip, got.playerProps.arrCarChip);
            expected.arrCarChip = got.playerProps.arrCarChip;
            Assert.Equal(expected, got.playerProps);
            Assert.Equal(sent.playerReconnectData, got.playerReconnectData);
        }

        [Theory]
        [InlineData(0f, 0f, 0f, 1f)]
        [InlineData(0f, 0f, 0f, -1f)]
        [InlineData(1f, 0f, 0f, 0f)]
        [InlineData(0.5f, 0.5f, 0.5f, 0.5f)]
        [InlineData(-0.9f, 0.3f, 0.2f, 0.1f)]
        [InlineData(0.3f, 0.8f, -0.4f, 0.2f)]
        [InlineData(0.2f, -0.3f, -0.85f, 0.3f)]
        [InlineData(0.1f, -0.2f, 0.3f, -0.9f)]
        public void ACarSnapshotBringsItsRotationBackWithinTheCompressionsPrecision(float x, float y, float z, float w)
        {
            // The inputs are scaled to a unit quaternion. The case (0,0,0,−1) is the same rotation
            // as identity, with the opposite sign.
            float length = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            Quaternion rotation = new Quaternion(x / length, y / length, z / length, w / length);
            CarUserControlNetwork.SyncResults sent = new CarUserControlNetwork.SyncResults
            {
                position = new Vector3(1f, 2f, 3f),
                compressedRotation = DataCompression.WriteCompressedRotation(rotation),
                forward = -127, sides = 127, timeStamp = 12.5f
            };
            NetworkWriter writer = new NetworkWriter();
            GeneratedNetworkCode._WriteSyncResults_CarUserControlNetwork(writer, sent);
            CarUserControlNetwork.SyncResults got = GeneratedNetworkCode._ReadSyncResults_CarUserControlNetwork(new NetworkReader(writer.ToArray()));

            // The compressed rotation travels as its own value, so the generated codec must return
            // the whole snapshot unchanged.
            Assert.Equal(sent, got);
            Quaternion back = DataCompression.ReadCompressedRotation(got.compressedRotation);
            // q and -q are the same rotation: the angle between them comes from |dot|.
            float dot = Math.Abs(rotation.x * back.x + rotation.y * back.y + rotation.z * back.z + rotation.w * back.w);
            // The angle between the two rotations is 2·acos(|dot|). Min keeps rounding above 1
            // from giving NaN, so an exact return (dot 1) gives 0°, and the limit is 0.05°.
            Assert.True(2f * Math.Acos(Math.Min(dot, 1f)) * Mathf.Rad2Deg < 0.05f, rotation + " came back as " + back);
        }
    }
}
