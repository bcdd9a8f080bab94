// The game's wire formats: the UNet codecs of Unity/GeneratedNetworkCode.cs (through the messages
// that carry them), the rotation compression of car snapshots, and the $SG bodies that each typed
// request writes and each typed response reads.
using System;
using System.Collections.Generic;
using System.Linq;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;
using Unity;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    public class CodecTests
    {
        public static IEnumerable<object[]> PrefabMessages()
        {
            // A car at the top of every range the fields are read back in.
            yield return new object[] { new MsgTypes.PlayerPrefabMsg
            {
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
            got.Deserialize(reader);

            Assert.Equal(reader.Length, (int)reader.Position);
            Assert.Equal(sent.controllerID, got.controllerID);
            PlayerPrefabProperties expected = sent.playerProps;
            expected.nickname = expected.nickname ?? "";
            expected.uid = expected.uid ?? "";
            expected.playerSkill = expected.playerSkill ?? "";
            expected.playerChip = expected.playerChip ?? "";
            expected.arrCarChip = expected.arrCarChip ?? new CarChipPlayerPrefab[0];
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

            Assert.Equal(sent, got);
            Quaternion back = DataCompression.ReadCompressedRotation(got.compressedRotation);
            // q and -q are the same rotation: the angle between them comes from |dot|.
            float dot = Math.Abs(rotation.x * back.x + rotation.y * back.y + rotation.z * back.z + rotation.w * back.w);
            Assert.True(2f * Math.Acos(Math.Min(dot, 1f)) * Mathf.Rad2Deg < 0.05f, rotation + " came back as " + back);
        }

        public static IEnumerable<object[]> Requests()
        {
            yield return new object[] { new LoginViaGuessRequest(), SGSFRequestType.LOGIN_VIA_GUESS, "[]" };
            yield return new object[] { new LearnSkillRequest(2, Utf("1:3", "6:1")), SGSFRequestType.LEARN_SKILL, "[2,['1:3','6:1']]" };
            yield return new object[] { new ResetSkillRequest(2), SGSFRequestType.RESET_SKILL, "[2]" };
            yield return new object[] { new BuySkillPageRequest(3), SGSFRequestType.BUY_SKILL_PAGE, "[3]" };
            yield return new object[] { new OpenLootBoxRequest(LootBoxType.RARE), SGSFRequestType.OPEN_LOOT_BOX, "[2]" };
            yield return new object[] { new BuyLootBoxRequest(LootBoxType.COMMON, 5), SGSFRequestType.BUY_LOOT_BOX, "[1,5]" };
            yield return new object[] { new EquipChipRequest(4, new List<int> { 100001 }, new List<int> { 100002, 200001 }, new List<int>()),
                SGSFRequestType.EQUIP_CHIP, "[4,[100001],[100002,200001],[]]" };
            yield return new object[] { new UpgradeChipRequest(100003), SGSFRequestType.UPGRADE_CHIP, "[100003]" };
            yield return new object[] { new BreakChipRequest(200001), SGSFRequestType.BREAK_CHIP, "[200001]" };
            yield return new object[] { new UnlockSkinRequest(3, new List<int> { 8, 9 }), SGSFRequestType.UNLOCK_SKIN, "[3,[8,9]]" };
        }

        [Theory]
        [MemberData(nameof(Requests))]
        public void ARequestWritesItsHeaderAndBody(ISGSFRequest request, SGSFRequestType type, string body)
        {
            ISFSObject data = request.GetRequestData();

            Assert.Equal("[true," + (int)type + ",'" + request.GetRequestId() + "']", Dump(data.GetSFSArray(SGSFBaseExtensionManager.HEADER_KEY)));
            Assert.Equal(body, Dump(data.GetSFSArray(SGSFBaseExtensionManager.BODY_KEY)));
        }

        [Fact]
        public void AMessageToTheServerCarriesNoRequestId()
        {
            ISFSObject data = new MessageRequestRewardMatch(true, false, Utf("a", "b"), Shorts(2, 0), Shorts(2, 0), Shorts(1, 3), Shorts(5, 5), new SFSArray()).GetRequestData();

            Assert.Equal("[false,1]", Dump(data.GetSFSArray("$H")));
            Assert.Equal("[true,false,['a','b'],[2s,0s],[2s,0s],[1s,3s],[5s,5s],[]]", Dump(data.GetSFSArray("$D")));
        }

        public static IEnumerable<object[]> Responses()
        {
            SFSObject user = new SFSObject();
            user.PutInt("coin", 700);
            SFSObject coin = new SFSObject();
            coin.PutInt("coin", 150);
            yield return Read<LoginViaGuessResponse>(SGSFResponseType.LOGIN_VIA_GUESS, Body("Nick", user), r => r.nickname + "," + (r.userdata == null ? "-" : r.userdata.GetInt("coin").ToString()), "Nick,700", ",-");
            yield return Read<BuySkillPageResponse>(SGSFResponseType.BUY_SKILL_PAGE, Body(900, 2), r => r.newGem + "," + r.tableID, "900,2", "0,0");
            yield return Read<OpenLootBoxResponse>(SGSFResponseType.OPEN_LOOT_BOX, Body(Body(coin)), r => r.arrReward == null ? "-" : Dump(r.arrReward), "[{coin:150}]", "-");
            yield return Read<BuyLootBoxResponse>(SGSFResponseType.BUY_LOOT_BOX, Body(true), r => r.openLoot.ToString(), "True", "False");
            yield return Read<UpgradeChipResponse>(SGSFResponseType.UPGRADE_CHIP, Body(2, 480, 4800), r => r.chipLevel + "," + r.userScrap + "," + r.userCoin, "2,480,4800", "0,0,0");
            yield return Read<UnlockSKinReponse>(SGSFResponseType.UNLOCK_SKIN, Body(4), r => r.groupID.ToString(), "4", "0");
        }

        [Theory]
        [MemberData(nameof(Responses))]
        public void AResponseReadsItsBodyAndAnErrorReadsNone(Reader response, ISFSArray body, string fields, string fieldsOnError)
        {
            Host.Logs.Clear();

            Assert.Equal(fields, response.Read((int)SGSFErrorCode.SUCCESS, body));
            // A refusal comes with an empty body.
            Assert.Equal(fieldsOnError, response.Read((int)SGSFErrorCode.FAILED, new SFSArray()));
            Assert.Empty(Host.Logs);
        }

        // Builds a reply of one type with an error code and a body, and gives the fields read from it.
        public class Reader
        {
            public string Type;
            public Func<int, ISFSArray, string> Read;
            public override string ToString() { return Type; }
        }

        static object[] Read<T>(SGSFResponseType type, ISFSArray body, Func<T, string> fields, string expected, string expectedOnError) where T : SGSFBaseResponse
        {
            Func<int, ISFSArray, string> read = (code, b) =>
            {
                SFSArray header = new SFSArray();
                header.AddBool(true);
                header.AddInt(code);
                header.AddUtfString("id-7");
                header.AddInt((int)type);
                SFSObject reply = new SFSObject();
                reply.PutSFSArray("$H", header);
                reply.PutSFSArray("$D", b);
                T res = SGSFBaseResponse.GetResponseData<T>(reply);
                Assert.Equal(("id-7", type, (SGSFErrorCode)code), (res.Id, res.Type, res.ErrorCode));
                return fields(res);
            };
            return new object[] { new Reader { Type = type.ToString(), Read = read }, body, expected, expectedOnError };
        }

        static ISFSArray Body(params object[] values)
        {
            SFSArray a = new SFSArray();
            foreach (object v in values)
            {
                if (v is int i) a.AddInt(i);
                else if (v is bool b) a.AddBool(b);
                else if (v is string s) a.AddUtfString(s);
                else if (v is ISFSObject o) a.AddSFSObject(o);
                else a.AddSFSArray((ISFSArray)v);
            }
            return a;
        }

        static ISFSArray Utf(params string[] values) { return Body(values); }

        static ISFSArray Shorts(params short[] values)
        {
            SFSArray a = new SFSArray();
            foreach (short v in values) a.AddShort(v);
            return a;
        }

        // Writes an SFS value with its type: 5 int, 5s short, 'x' utf string, [..] array, {k:v} object.
        static string Dump(object v)
        {
            switch (v)
            {
                case ISFSArray a: return "[" + string.Join(",", Enumerable.Range(0, a.Size()).Select(i => Dump(a.GetElementAt(i)))) + "]";
                case ISFSObject o: return "{" + string.Join(",", o.GetKeys().OrderBy(k => k).Select(k => k + ":" + Dump(o.GetValue(k)))) + "}";
                case string s: return "'" + s + "'";
                case bool b: return b ? "true" : "false";
                case int i: return i.ToString();
                case short s: return s + "s";
                default: return v.GetType().Name + ":" + v;
            }
        }
    }
}
