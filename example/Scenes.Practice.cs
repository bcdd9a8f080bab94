// The practice scenes (scene_city_practice, scene_desert_practice, scene_colosseum_practice): the same
// table on each map. SpawnManager with the map's points (player respawn, enemy spawn points, waypoints,
// pickup markers), the spawn pools, the cameras, and the HUD: MainUI (buttons, item slots, special and
// support skill, indicators), PlayerInfo, the effect icons, PracticeUI with its wave notice and result,
// the options menu and the floating damage texts. PracticeContacts stands for the physics engine.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void RegisterPracticeScenes()
        {
            foreach (string map in new[] { "city", "desert", "colosseum" })
                Host.RegisterScene("scene_" + map + "_practice", BuildPractice);
        }

        /// <summary>
        /// What every map scene holds: the event system, the stand-in for physics, the map, the ground and
        /// the cameras (the main one and the aim camera follow the player's car). Returns the main camera.
        /// </summary>
        static GameObject BuildMapBase()
        {
            Obj("EventSystem").AddComponent<EventSystem>();
            Obj("Physics").AddComponent<PracticeContacts>();
            Obj("Map").AddComponent<MapContainer>();
            GameObject ground = Obj("Ground");
            ground.tag = "Ground";
            ground.AddComponent<BoxCollider>().size = new Vector3(400f, 0.1f, 400f);

            Transform cameras = Obj("Cameras").transform;
            GameObject main = Obj("Main Camera", cameras);
            main.tag = "MainCamera";
            main.transform.position = new Vector3(0f, 8f, -15f);
            main.AddComponent<Camera>();
            main.AddComponent<SmoothFollow>();
            GameObject camTarget = Obj("CamTarget", cameras);
            camTarget.tag = "CamTarget";
            camTarget.AddComponent<Camera>();
            camTarget.AddComponent<SmoothFollow>();
            return main;
        }

        static void BuildPractice()
        {
            GameObject main = BuildMapBase();
            main.transform.rotation = Quaternion.Euler(20f, 0f, 0f);
            main.AddComponent<CameraOrbit>();

            // The map's points: the player's respawn, the enemies' spawn points, the waypoints and the pickups
            // (a weapon next to the respawn, the others around it).
            Obj("Respawn").tag = "Respawn";
            Transform enemyPoints = Obj("EnemySpawnPos").transform;
            Vector3[] enemyAt = { new Vector3(-12f, 0f, 30f), new Vector3(0f, 0f, 35f), new Vector3(12f, 0f, 30f), new Vector3(-24f, 0f, 36f), new Vector3(24f, 0f, 36f), new Vector3(0f, 0f, 25f) };
            for (int i = 0; i < enemyAt.Length; i++) Obj("EnemyPos" + i, enemyPoints).transform.position = enemyAt[i];
            GameObject waypoints = Obj("WayPoints");
            waypoints.tag = "WayPoint";
            Vector3[] wayAt = { new Vector3(-30f, 0f, 30f), new Vector3(30f, 0f, 30f), new Vector3(30f, 0f, -30f), new Vector3(-30f, 0f, -30f) };
            for (int i = 0; i < wayAt.Length; i++) Obj("WayPoint" + i, waypoints.transform).transform.position = wayAt[i];
            Transform itemPoints = Obj("ItemSpawnPos").transform;
            ItemMarker(itemPoints, new Vector3(0f, 0f, 2f), ItemType.Weapon);
            ItemMarker(itemPoints, new Vector3(-30f, 0f, 0f), ItemType.Support);
            ItemMarker(itemPoints, new Vector3(30f, 0f, 0f), ItemType.Weapon);
            ItemMarker(itemPoints, new Vector3(0f, 0f, -30f), ItemType.Support);

            Prefabs.AddPools(Obj("Pools").transform);
            Obj("CameraCanvas").tag = "CameraCanvas";

            // The HUD. MainUI first: the player's car reads its slots when it starts.
            GameObject hud = Obj("Canvas");
            hud.AddComponent<Canvas>();
            BuildMainUI(hud.transform);
            BuildPlayerInfo(hud.transform);
            EffectIcon effects = Obj("EffectIcon", hud.transform).AddComponent<EffectIcon>();
            effects.content = Obj("Content", effects.transform);
            ItemEffectIcon icon = Obj("ItemEffectIcon", effects.transform).AddComponent<ItemEffectIcon>();
            icon.gameObject.SetActive(false);
            effects.iconPrefab = icon.gameObject;
            Obj("HUDText", hud.transform).AddComponent<SGHUDTextManager>().TextPrefab = Resources.Load<GameObject>("Prefabs/GameStuffs/HUDText");

            PracticeUI practice = Obj("PracticeUI", hud.transform).AddComponent<PracticeUI>();
            practice.lbCurrentWave = Obj("lbCurrentWave", practice.transform).AddComponent<TextMeshProUGUI>();
            practice.lbCurrentWave.gameObject.SetActive(false);
            practice.notifySpawnUI = Obj("NotifyWave", practice.transform).AddComponent<NotifyWaveUI>();
            practice.notifySpawnUI.gameObject.SetActive(false);
            practice.resultMatchUI = Obj("ResultMatchUI", practice.transform).AddComponent<ResultMatchUI>();
            practice.resultMatchUI.gameObject.SetActive(false);
            GameOptionUI options = Obj("GameOptionUI", hud.transform).AddComponent<GameOptionUI>();
            options.menuObject = Obj("Menu", options.transform);
            options.menuObject.SetActive(false);

            SpawnManager spawn = Obj("SpawnManager").AddComponent<SpawnManager>();
            spawn.itemSpawnPosContainer = itemPoints.gameObject;
            spawn.enemySpawnPosContainer = enemyPoints.gameObject;
        }

        static void ItemMarker(Transform parent, Vector3 position, ItemType type)
        {
            GameObject marker = Obj(type + "Item", parent);
            marker.transform.position = position;
            BaseItem item = marker.AddComponent<BaseItem>();
            item.itemType = type;
            item.timeSpawn = 5f;
        }

        /// <summary>
        /// The game HUD: the special skill slot, the two weapon slots and the grenade slot (each with its
        /// ammo label, cooldown image and "disable" cover), the support skill button and the off-screen
        /// enemy indicators.
        /// </summary>
        static void BuildMainUI(Transform canvas)
        {
            GameObject go = Obj("MainUI", canvas);
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(1280f, 720f);
            MainUI ui = go.AddComponent<MainUI>();
            ui.hudMainGame = Obj("HUD", go.transform);

            GameObject special = Obj("SlotSpecialSkill", ui.hudMainGame.transform);
            special.AddComponent<Image>();
            ui.imgDisableSpecialSkill = Obj("imgDisableSkill", special.transform).AddComponent<Image>();
            Obj("disable", special.transform);
            ui.imgCooldownStackSpecialSkill = Obj("CooldownStack", special.transform).AddComponent<Image>();
            ui.tickCooldownStackSpecialSkill = Obj("Tick", special.transform).AddComponent<Image>();
            ui.lbCooldownSpecialSkill = Obj("lbCooldown", special.transform).AddComponent<TextMeshProUGUI>();
            ui.lbCurrentStackSpecialSkill = Obj("lbStack", special.transform).AddComponent<TextMeshProUGUI>();

            ui.coolDownItems = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                Transform root = Obj("SlotItemRoot" + i, ui.hudMainGame.transform).transform;
                GameObject slot = Obj("SlotItem" + i, root);
                slot.tag = "SlotItem";
                slot.AddComponent<Image>();
                Obj("amount_Extra", slot.transform).AddComponent<TextMeshProUGUI>();
                ui.coolDownItems[i] = Obj("Cooldown", slot.transform).AddComponent<Image>();
                Obj("disable", root);
            }

            Transform support = Obj("SupportSkill", ui.hudMainGame.transform).transform;
            Obj("icon", support).AddComponent<Image>();
            ui.cooldownSupportSkill = Obj("Cooldown", support).AddComponent<Image>();

            ui.indicator = new Image[6];
            for (int i = 0; i < ui.indicator.Length; i++) ui.indicator[i] = Obj("Indicator" + i, go.transform).AddComponent<Image>();
        }

        /// <summary>The player's HP, guard, kills and hit arrows (four directions each).</summary>
        static void BuildPlayerInfo(Transform canvas)
        {
            PlayerInfoUI info = Obj("PlayerInfo", canvas).AddComponent<PlayerInfoUI>();
            info.bloodBar = Obj("BloodBar", info.transform).AddComponent<Image>();
            Obj("Fill", info.bloodBar.transform).AddComponent<Image>();
            info.guardBar = Obj("GuardBar", info.transform).AddComponent<Image>();
            Obj("Fill", info.guardBar.transform).AddComponent<Image>();
            info.hitArrow = Obj("HitArrow", info.transform);
            info.hitBroken = Obj("HitBroken", info.transform);
            for (int i = 0; i < 4; i++)
            {
                Obj("Arrow" + i, info.hitArrow.transform).AddComponent<Animator>();
                Obj("Broken" + i, info.hitBroken.transform).AddComponent<Animator>();
            }
            info.numAssist = Obj("numAssist", Obj("Assist", info.transform).transform).AddComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Stands for the physics engine in the practice scenes (there is none): it calls the trigger and
    /// collision messages that the game's scripts wait for. A car's radar (a box) gets OnTriggerEnter when
    /// another car's body comes inside it and OnTriggerExit when it leaves; a projectile fired at a target
    /// flies to its body and hits it (the car gets OnCollisionEnter, then the projectile); a flame or a laser beam gets
    /// OnTriggerEnter/Exit with the cars in its box; a car that comes within reach of a pickup gets
    /// OnTriggerEnter with it; a thrown spider mine lands on the ground; a trap's plate (ItemTrigger) or the capture zone gets OnTriggerEnter/Exit with a car's body on it. A
    /// contact begins once and ends when either side goes away or the pair is ignored (Physics.IgnoreCollision). It answers the physics queries too
    /// (Physics.Sweep), with the live colliders' boxes; a chained Tesla bolt hits the first car on its line.
    /// </summary>
    public class PracticeContacts : MonoBehaviour
    {
        public float pickupReach = 3f;

        readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        readonly HashSet<BaseProjectile> fired = new HashSet<BaseProjectile>();
        readonly HashSet<SpiderMine> landed = new HashSet<SpiderMine>();

        void Awake()
        {
            Physics.Sweep = Sweep;
        }

        /// <summary>Stands for the player driving (there is no vehicle physics): puts the player's car on the named object.</summary>
        public void DriveTo(string name)
        {
            DriveTo(name, 0f);
        }

        /// <summary>Stands for the player driving up to the named object: the car, facing it, stops distance metres short of it.</summary>
        public void DriveTo(string name, float distance)
        {
            Transform car = GameObject.FindGameObjectWithTag("Player").transform;
            Vector3 point = GameObject.Find(name).transform.position;
            Vector3 way = point - car.position;
            way.y = 0f;
            if (way != Vector3.zero) car.rotation = Quaternion.LookRotation(way);
            car.position = point - way.normalized * distance;
        }

        // The live colliders on the mask's layers whose boxes lie within radius of the segment, nearest first.
        static RaycastHit[] Sweep(Vector3 start, Vector3 end, float radius, int mask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in FindObjectsOfType<Collider>())
            {
                if (!Live(c) || (mask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds box = c.bounds;
                Vector3 line = end - start;
                float t = line == Vector3.zero ? 0f : Mathf.Clamp01(Vector3.Dot(box.center - start, line) / line.sqrMagnitude);
                if (Distance(box, start + line * t) <= radius) hits.Add(new RaycastHit { collider = c, distance = Distance(box, start) });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static float Distance(Bounds box, Vector3 point)
        {
            Vector3 lo = box.min, hi = box.max;
            return Vector3.Distance(point, new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z)));
        }

        void FixedUpdate()
        {
            touching.RemoveWhere(t => !Live(t.Item1) || !Live(t.Item2));
            fired.RemoveWhere(p => p == null || !p.gameObject.activeInHierarchy);
            landed.RemoveWhere(p => p == null || !p.gameObject.activeInHierarchy);

            CarProperties[] cars = FindObjectsOfType<CarProperties>();
            foreach (CarProperties car in cars)
                foreach (CarProperties other in cars)
                    if (car != other) Touch(car.radarCol.gameObject, car.radarCol, other.refColliders, car.radarCol.bounds.Contains(other.refColliders.transform.position));

            foreach (BaseProjectile p in FindObjectsOfType<BaseProjectile>())
            {
                Transform aim = p.Target;
                if (aim == null && p is TeslaProjectile bolt && bolt.isChildProjectile && Live(p.Collider)
                    && Physics.Raycast(p.transform.position, p.transform.forward, out RaycastHit hit, 100f, 1 << 15))
                    aim = hit.transform;
                CarProperties target = aim == null ? null : aim.root.GetComponent<CarProperties>();
                if (target == null || !Live(p.Collider) || !Live(target.refColliders) || Physics.Ignored(p.Collider, target.refColliders) || !fired.Add(p)) continue;
                // It has flown to the target's body.
                p.transform.position = target.refColliders.bounds.center;
                ContactPoint[] contact = { new ContactPoint { normal = -p.transform.forward } };
                target.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = p.Collider, contacts = contact }, SendMessageOptions.DontRequireReceiver);
                p.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = target.refColliders, contacts = contact }, SendMessageOptions.DontRequireReceiver);
            }

            // A thrown spider mine lands on the ground.
            GameObject ground = GameObject.FindGameObjectWithTag("Ground");
            foreach (SpiderMine mine in FindObjectsOfType<SpiderMine>())
                if (ground != null && Live(mine.Collider) && landed.Add(mine))
                    mine.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = ground.GetComponent<Collider>() }, SendMessageOptions.DontRequireReceiver);

            // A flame or a laser beam is a trigger: it touches the cars inside its box.
            foreach (BaseProjectile area in FindObjectsOfType<BaseProjectile>())
                if (area is FlameThrower || area is LaserBeam) TouchCarsInside(area.Collider, cars);
            foreach (ItemTrigger plate in FindObjectsOfType<ItemTrigger>())
                TouchCarsInside(plate.GetComponent<Collider>(), cars);
            foreach (CaptureThePoint zone in FindObjectsOfType<CaptureThePoint>())
                TouchCarsInside(zone.GetComponent<Collider>(), cars);

            foreach (BaseItem item in FindObjectsOfType<BaseItem>())
                if (item.CompareTag("Item"))
                    foreach (CarProperties car in cars)
                        Touch(car.gameObject, car.refColliders, item.col, Vector3.Distance(car.transform.position, item.transform.position) <= pickupReach);
        }

        // A trigger box touches the bodies of the cars inside it.
        void TouchCarsInside(Collider box, CarProperties[] cars)
        {
            foreach (CarProperties car in cars)
                Touch(box.gameObject, box, car.refColliders, box.bounds.Contains(car.refColliders.transform.position));
        }

        // Sends the enter/exit message about the other collider to the receiver (the radar, or the car's
        // root, which holds the car's rigidbody) when the contact begins/ends.
        void Touch(GameObject receiver, Collider self, Collider other, bool inside)
        {
            if (!Live(self) || !Live(other)) return;
            inside &= !Physics.Ignored(self, other);
            if (inside && touching.Add((self, other)))
                receiver.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
            else if (!inside && touching.Remove((self, other)))
                receiver.SendMessage("OnTriggerExit", other, SendMessageOptions.DontRequireReceiver);
        }

        static bool Live(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }
    }
}
