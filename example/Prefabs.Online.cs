// The online match's prefabs: the player cars (Prefabs/Online/Vehicles/<car>_Online, one per car of
// configCharacter, named as OverloadUnet looks them up) and the map pieces that the match server
// loads for its map (SFSUnetConnector) and the observer reads (MainGameObserver): player spawn
// points, team spawn points (two sides), pickup markers, the desert capture point and the colosseum
// flame traps. Positions are plain numbers laid out on each map's ground plane.
using UnityEngine;
using UnityEngine.Networking;

namespace Example
{
    public static class OnlinePrefabs
    {
        public static void Register()
        {
            foreach (ConfigCharacterRecord car in SGConfigManager.configCharacter.Records)
            {
                string name = car.carPlayerPrefab.Replace("Offline", "Online");
                int id = car.id;
                Host.RegisterPrefab("Prefabs/Online/Vehicles/" + name, () => OnlineCar(name, id));
            }

            Host.RegisterPrefab("Prefabs/Online/PlayerSpawnPos/Colosseum_SpawnPos", () => Ring("Colosseum_SpawnPos", 6, 30f));
            Host.RegisterPrefab("Prefabs/ItemSpawnPos/Colosseum_ItemSpawnPos", () => ItemMarkers("Colosseum_ItemSpawnPos", 0f));
            foreach (string map in new[] { "City", "Desert" })
            {
                Host.RegisterPrefab("Prefabs/Online/PlayerTeamSpawnPos/" + map + "_TeamSpawnPos", () => TeamSides(map + "_TeamSpawnPos", 3, 60f));
                Host.RegisterPrefab("Prefabs/ItemTeamSpawnPos/" + map + "_ItemTeamSpawnPos", () => ItemMarkers(map + "_ItemTeamSpawnPos", 20f));
            }
            Host.RegisterPrefab("Prefabs/Online/CapturePoints/Desert_CapturePoint", CapturePoint);
            Host.RegisterPrefab("Prefabs/Online/ColosseumTrap", ColosseumTrap);
            // The capture point's flag on the camera canvas.
            Host.RegisterPrefab("Prefabs/GameStuffs/zFlagCapture", () => { GameObject flag = new GameObject("zFlagCapture"); flag.AddComponent<RectTransform>(); return flag; });
        }

        /// <summary>A player car of the match: the shared car body with the networked controllers.</summary>
        static GameObject OnlineCar(string name, int id)
        {
            GameObject car = Prefabs.Car(name, id);
            car.AddComponent<NetworkIdentity>();
            car.AddComponent<PlayerControllerNetwork>();
            car.AddComponent<CarUserControlNetwork>();
            car.AddComponent<PlayerSkillCommands>();
            return car;
        }

        static GameObject Point(string name, Transform parent, Vector3 position, float yaw)
        {
            GameObject p = Scenes.Obj(name, parent);
            p.transform.localPosition = position;
            p.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
            return p;
        }

        /// <summary>Spawn points on a circle, each facing the centre (the match server's start positions).</summary>
        static GameObject Ring(string name, int count, float radius)
        {
            GameObject root = new GameObject(name);
            for (int i = 0; i < count; i++)
            {
                float angle = 360f * i / count;
                Vector3 pos = Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 1f, -radius);
                Point("SpawnPos" + i, root.transform, pos, angle).AddComponent<NetworkStartPosition>();
            }
            return root;
        }

        /// <summary>Two sides facing each other across the map, each with its own spawn points.</summary>
        static GameObject TeamSides(string name, int perSide, float distance)
        {
            GameObject root = new GameObject(name);
            for (int side = 0; side < 2; side++)
            {
                Transform team = Scenes.Obj("Side" + side, root.transform).transform;
                float z = side == 0 ? -distance : distance;
                for (int i = 0; i < perSide; i++)
                    Point("SpawnPos" + i, team, new Vector3((i - (perSide - 1) / 2f) * 8f, 1f, z), side == 0 ? 0f : 180f);
            }
            return root;
        }

        /// <summary>Pickup markers: random support items in the middle and on two sides, weapons on the others.</summary>
        static GameObject ItemMarkers(string name, float spread)
        {
            GameObject root = new GameObject(name);
            Marker(root.transform, "Support0", new Vector3(0f, 1f, 0f), ItemType.Support);
            Marker(root.transform, "Support1", new Vector3(-15f - spread, 1f, 0f), ItemType.Support);
            Marker(root.transform, "Support2", new Vector3(15f + spread, 1f, 0f), ItemType.Support);
            Marker(root.transform, "Weapon0", new Vector3(0f, 1f, -15f - spread), ItemType.Weapon);
            Marker(root.transform, "Weapon1", new Vector3(0f, 1f, 15f + spread), ItemType.Weapon);
            return root;
        }

        static void Marker(Transform parent, string name, Vector3 position, ItemType type)
        {
            BaseItem marker = Point(name, parent, position, 0f).AddComponent<BaseItem>();
            marker.itemType = type;
            marker.timeSpawn = 10f;
        }

        static GameObject CapturePoint()
        {
            GameObject point = new GameObject("Desert_CapturePoint");
            point.AddComponent<NetworkIdentity>();
            point.AddComponent<SpriteRenderer>();
            point.AddComponent<CaptureThePoint>();
            // Its zone: a trigger box that the cars drive into.
            point.AddComponent<BoxCollider>().size = new Vector3(16f, 6f, 16f);
            return point;
        }

        /// <summary>
        /// The trap handler and its four flame traps (off until lit), each with its plate (ItemTrigger) 6 m
        /// inside it. The handler's rays look for cars on their layer (15).
        /// </summary>
        static GameObject ColosseumTrap()
        {
            GameObject trap = new GameObject("ColosseumTrap");
            trap.AddComponent<NetworkIdentity>();
            ColosseumTrapHandler handler = trap.AddComponent<ColosseumTrapHandler>();
            handler.TrapDetectLayer = new LayerMask { value = 1 << 15 };
            handler.trapContents = Scenes.Obj("TrapContents", trap.transform);
            GameObject plates = Scenes.Obj("Plates", trap.transform);
            for (int i = 0; i < 4; i++)
            {
                float angle = 90f * i;
                GameObject flameTrap = Point("FlameTrap" + i, handler.trapContents.transform, Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 0f, 18f), angle);
                flameTrap.SetActive(false);

                GameObject plate = Point("Plate" + i, plates.transform, Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 0f, 12f), angle);
                plate.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 4f);
                ItemTrigger trigger = plate.AddComponent<ItemTrigger>();
                trigger.TrapObj = flameTrap;
                trigger.index = i;
            }
            return trap;
        }
    }
}
