// Practice against AI waves (issue 10): from the garage's pre-match screen to a practice map, the
// waves of configWave, the player's car and its weapons, damage, death and the result. Hits stand in
// for the physics engine: the scene's PracticeContacts delivers shots to their targets, and a test
// hits a car by sending it OnCollisionEnter with a projectile, as the engine would.
using System.Linq;
using Example;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class PracticeTests
    {
        /// <summary>Garage, play, practice mode, the map step, play: runs until the car is on the map.</summary>
        static SpawnManager StartPractice(string uid, int mapStep = 0)
        {
            // This waits until the spawned car has HP above zero, so the tests start with a live
            // player. With the default mapStep of 0 the map is not changed, which gives the city
            // practice scene.
            GarageSceneController garage = TestHost.StartInGarage(uid);
            garage.OnClickedButtonPlay();
            Object.FindObjectOfType<PlayModeUI>().OnClickedPracticeMode();
            PrepareBattleUI prepare = Object.FindObjectOfType<PrepareBattleUI>();
            // mapStep moves the map choice by that many steps. For example, 1 gives DESERT.
            if (mapStep != 0) prepare.OnClickedSelectMap(mapStep);
            prepare.OnClickedPlayPractice();
            Assert.True(Host.RunUntil(() => SpawnManager.Instance != null && SpawnManager.Instance.player != null
                && SpawnManager.Instance.player.GetCurrentHP > 0, 10f), string.Join("\n", Host.Logs));
            return SpawnManager.Instance;
        }

        /// <summary>A shot of another car hits car, as the physics engine reports it.</summary>
        static void Hit(BaseController car, short damage)
        {
            // The bullet comes from the projectiles pool, as a real shot's would. OwnerId 99 marks
            // it as another car's shot.
            BaseProjectile bullet = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn("MachineProjectile").GetComponent<BaseProjectile>();
            bullet.OwnerId = 99;
            bullet.kineticDamage = damage;
            // The Collision's collider is the bullet's, which the car reads as a hit worth damage.
            car.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = bullet.Collider });
        }

        static void HoldFire(SpawnManager spawn)
        {
            // Enemies spawned later also fire unless this is done again. The tests therefore call
            // it inside RunUntil on every check.
            foreach (AIController enemy in spawn.listEnemyInScene) enemy.canFire = false;
        }

        static string Hp(PlayerController player)
        {
            // The label has the form "<color=#FFFFFF>1300/<size=32>1300</size></color>", that is,
            // current HP and then max HP.
            return player.playerMeInfoUI.lbHP.text;
        }

        [Fact]
        public void ThePreMatchScreenStartsPracticeOnTheChosenMap()
        {
            GarageSceneController garage = TestHost.StartInGarage("practice-start");
            garage.OnClickedButtonPlay();
            Object.FindObjectOfType<PlayModeUI>().OnClickedPracticeMode();
            PrepareBattleUI prepare = Object.FindObjectOfType<PrepareBattleUI>();
            // A new profile's best kill count starts at "0".
            Assert.Equal("0", prepare.lbNumBest.text);

            prepare.OnClickedSelectMap(1);
            Assert.Equal("DESERT", prepare.lbMapNamePractice.text);
            prepare.OnClickedPlayPractice();

            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "scene_desert_practice", 10f));
            Assert.Equal(GameMode.Practice, MainGameObserver.gameMode);
        }

        [Fact]
        public void TheSceneSpawnsTheChosenCarThePickupsAndTheFirstWave()
        {
            SpawnManager spawn = StartPractice("practice-scene");
            PlayerController player = spawn.player;

            Assert.Equal("Van_Offline(Clone)", player.name);
            Assert.True(player.CompareTag("Player"));
            Assert.Same(player.transform, Camera.main.GetComponent<SmoothFollow>().target);
            // Splitting on '>' and then on '/' takes the current HP out of the label's markup:
            // "…>1300/<size=32>1300…" gives "1300".
            Assert.Equal("1300", Hp(player).Split('>')[1].Split('/')[0]);
            // A pickup on each marker away from the car (the car takes the one beside it).
            Transform[] markers = spawn.itemSpawnPosContainer.GetComponentsInChildren<BaseItem>().Select(m => m.transform).Where(m => m.position.magnitude > 10f).ToArray();
            Assert.True(Host.RunUntil(() => markers.All(m => Object.FindObjectsOfType<BaseItem>().Any(i => i.CompareTag("Item") && i.transform.position == m.position)), 1f));

            PracticeUI ui = PracticeUI.Instance;
            Assert.True(Host.RunUntil(() => ui.notifySpawnUI.gameObject.activeSelf, 3f));
            // The wave number is shown before any enemy appears. The notice shows the number in
            // coloured markup.
            Assert.Equal("WAVE 1", ui.lbCurrentWave.text);
            Assert.Equal("WAVE <size=80><color=#FFC818FF>1</color></size> IN", ui.notifySpawnUI.lbTitleWave.text);
            Assert.True(Host.RunUntil(() => spawn.listEnemyInScene.Count == 1, 6f));
            // The notice hides once the wave's enemy is in the scene.
            Assert.False(ui.notifySpawnUI.gameObject.activeSelf);
            Assert.True(spawn.listEnemyInScene[0].CompareTag("Enemy"));
        }

        [Fact]
        public void APickupIsTakenAndComesBackAfterItsTime()
        {
            SpawnManager spawn = StartPractice("practice-pickup");
            // The weapon pickup lies next to the respawn point: the car takes it at once.
            Vector3 spot = new Vector3(0f, 0f, 2f);
            // The pickup holds one weapon. It goes to the gun list or to the grenade list, so the
            // sum of the two counts is checked.
            Assert.True(Host.RunUntil(() => spawn.player.carProps.gunner.ListGuns.Count + spawn.player.carProps.gunner.ListGrenadeItem.Count == 1, 2f));
            Assert.DoesNotContain(Object.FindObjectsOfType<BaseItem>(), i => i.CompareTag("Item") && i.transform.position == spot);

            // The item comes back on the same spot within 6 s.
            Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<BaseItem>().Any(i => i.CompareTag("Item") && i.transform.position == spot), 6f));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(4)]
        [InlineData(7)]
        public void AWaveHasItsEnemyCountWithScaledHpAndDamage(int wave)
        {
            SpawnManager spawn = StartPractice("practice-wave-" + wave);
            // The wave is set before the first spawn, so the first enemies are built from this
            // wave's record.
            spawn.wave = wave;
            // Waves beyond the table repeat its last one.
            ConfigWaveRecord config = SGConfigManager.configWave.GetWave(System.Math.Min(wave, SGConfigManager.configWave.Records.Count));

            Assert.True(Host.RunUntil(() => spawn.listEnemyInScene.Count > 0, 8f));
            // One more step lets the wave label catch up with the spawn.
            Host.Step();
            Assert.Equal("WAVE " + wave, PracticeUI.Instance.lbCurrentWave.text);
            Assert.Equal(config.numEnemies, spawn.listEnemyInScene.Count);
            foreach (AIController enemy in spawn.listEnemyInScene)
            {
                ConfigStatsRecord stats = SGConfigManager.configStats.GetStatsById(enemy.idCar);
                // The unscaled damage is read from the AI prefab of the enemy's car. The config
                // has no field for it.
                short baseDamage = Resources.Load<GameObject>("Prefabs/Offline/AI/" + stats.name + "_AI").GetComponentInChildren<GunnerController>().mainGuns[0].bullet.kineticDamage;
                // Both scaled values are cast to short, so they are truncated toward zero.
                Assert.Equal((short)(stats.maxHP * config.hPercent), enemy.maxHP);
                Assert.Equal(enemy.maxHP, enemy.CurrentHP);
                Assert.Equal((short)(baseDamage * config.damagePercent), enemy.carProps.gunner.mainGuns[0].bullet.kineticDamage);
                Assert.Equal(config.canDrift, enemy.GetComponent<CarAI>().canDrift);
                Assert.Equal(config.canUseSpecialSkill, enemy.GetComponent<CarAI>().canUseSpecialSkill);
            }
        }

        [Fact]
        public void TheNextWaveComesOnlyAfterTheLastEnemyOfTheWave()
        {
            SpawnManager spawn = StartPractice("practice-next-wave");
            spawn.wave = 2;
            // Wave 2 spawns two enemies.
            Assert.True(Host.RunUntil(() => spawn.listEnemyInScene.Count == 2, 8f));

            // The player's main gun shoots the enemies one at a time (they hold their fire); after the
            // first kill it stops, and the wreck goes 3 s later.
            Assert.True(Host.RunUntil(() => { HoldFire(spawn); return spawn.player.CountKilled == 1; }, 20f));
            // Locking the main gun stops a second kill, so one enemy stays alive.
            spawn.player.carProps.gunner.lockedMainGun = true;
            Assert.True(Host.RunUntil(() => spawn.listEnemyInScene.Count == 1, 4f));
            // Ten seconds with one enemy alive bring no new wave.
            Host.Run(10f);
            Assert.Single(spawn.listEnemyInScene);
            Assert.Equal("WAVE 2", PracticeUI.Instance.lbCurrentWave.text);

            spawn.player.carProps.gunner.lockedMainGun = false;
            // Unlocked, the gun kills the last enemy, and wave 3 is announced.
            Assert.True(Host.RunUntil(() => { HoldFire(spawn); return PracticeUI.Instance.lbCurrentWave.text == "WAVE 3"; }, 20f));
            Assert.True(PracticeUI.Instance.notifySpawnUI.gameObject.activeSelf);
            Assert.True(Host.RunUntil(() => spawn.listEnemyInScene.Count == SGConfigManager.configWave.GetWave(3).numEnemies, 6f));
        }

        [Fact]
        public void TheGuardTakesTheDamageBeforeTheHp()
        {
            SpawnManager spawn = StartPractice("practice-guard");
            PlayerController player = spawn.player;
            // A new car starts with 500 guard.
            Assert.Equal(500, player.Guard);

            Hit(player, 100);
            // The 100 damage comes off the guard only, and the HP stays at 1300.
            Assert.Equal(400, player.Guard);
            Assert.Equal(1300, player.CurrentHP);
            Assert.Equal(0.4f, player.playerMeInfoUI.guardBar.fillAmount, 3);

            // The spawn guard lasts 3 s; then the hits go to the HP.
            Assert.True(Host.RunUntil(() => player.Guard == 0, 4f));
            Hit(player, 100);
            Assert.Equal(1200, player.CurrentHP);
            Host.Run(0.5f);
            // The HP label updates after a short delay, so the test waits 0.5 s before reading it.
            Assert.StartsWith("<color=#FFFFFF>1200/", Hp(player));
        }

        [Fact]
        public void ThePlayerDrivesAndFiresTheSpecialSkillTheItemAndTheSupportSkill()
        {
            SpawnManager spawn = StartPractice("practice-weapons");
            PlayerController player = spawn.player;
            MainUI ui = MainUI.Instance;

            ui.OnMoveVertical(1);
            ui.OnMoveHorizontal(-1);
            Host.Step();
            // Button input reaches the car controller after one step: gas 1 forward and steer -1
            // left.
            Assert.Equal(1f, player.CarController.gasInput);
            Assert.Equal(-1f, player.CarController.steerInput);
            ui.OnStopVertical();
            ui.OnStopHorizontal();
            Host.Step();
            Assert.Equal(0f, player.CarController.gasInput);

            ui.DoFireSpecialGun();
            // One shot of the special gun leaves 2 in its stack.
            Assert.Equal("2", ui.lbCurrentStackSpecialSkill.text);

            // The weapon pickup next to the respawn fills a slot; its button fires one shot.
            GunnerController gunner = player.carProps.gunner;
            Assert.True(Host.RunUntil(() => gunner.ListGuns.Count + gunner.ListGrenadeItem.Count == 1, 2f));
            // Slot 0 holds guns and slot 2 holds grenades. The weapon picked up decides which slot
            // is used and which label is read.
            int slot = gunner.ListGuns.Count == 1 ? 0 : 2;
            BaseGun gun = slot == 0 ? gunner.ListGuns.Values.First() : gunner.ListGrenadeItem.Values.First();
            TMPro.TextMeshProUGUI amount = (slot == 0 ? player.listSlotItemUI[0] : player.listSlotGrenadeUI[0]).transform.Find("amount_Extra").GetComponent<TMPro.TextMeshProUGUI>();
            int ammo = gun.CurrentAmmo;
            Assert.Equal(ammo.ToString(), amount.text);
            ui.DoFireWeaponItem(slot);
            // One press fires one shot, and the amount label drops by 1 at once.
            Assert.Equal((ammo - 1).ToString(), amount.text);

            ui.UseSupportSkill();
            Host.Step();
            Assert.True(ui.cooldownSupportSkill.gameObject.activeSelf);
            // Just after use the cooldown overlay is nearly full.
            Assert.True(ui.cooldownSupportSkill.fillAmount > 0.9f);

            // Held forward, the car drives on by itself; the joystick pushed sideways keeps it so.
            ui.OnMoveVertical(1);
            // Holding forward turns on autoMove after a while.
            Assert.True(Host.RunUntil(() => ui.autoMove, 5f));
            ui.joystick.OnControllerMoved(new Vector3(1, 0, 0));
            // Pushing the joystick sideways steers but leaves autoMove on.
            Assert.True(ui.autoMove);
        }

        [Theory]
        [InlineData(0, "1")]
        [InlineData(5, "5")]
        public void DeathShowsTheKillsAndKeepsTheBestKillOnlyWhenBeaten(int bestBefore, string bestShown)
        {
            SpawnManager spawn = StartPractice("practice-death-" + bestBefore);
            // The best kill count saved locally is set after the scene has loaded, so the result
            // screen compares against it.
            SGLocalDataManager.SaveData<int>(LocalDataType.BestKill, bestBefore);
            PlayerController player = spawn.player;
            // The player's main gun gets one kill on its own within 20 s.
            Assert.True(Host.RunUntil(() => player.CountKilled == 1, 20f));

            Hit(player, 9999);
            Host.Run(1f);
            Assert.True(player.carProps.IsDie);
            // The result screen is still hidden one second after death and appears after about 2.5
            // s.
            Assert.False(PracticeUI.Instance.resultMatchUI.gameObject.activeSelf);
            Host.Run(1.5f);

            Assert.True(PracticeUI.Instance.resultMatchUI.gameObject.activeSelf);
            Assert.False(MainUI.Instance.hudMainGame.activeSelf);
            Assert.Equal("1", PracticeUI.Instance.resultMatchUI.lbNumKill.text);
            Assert.Equal(bestShown, PracticeUI.Instance.resultMatchUI.lbNumBest.text);
            // The best is stored only when it is beaten. A best of 0 becomes 1, while a best of 5
            // stays 5.
            Assert.Equal(int.Parse(bestShown), SGLocalDataManager.LoadData<int>(LocalDataType.BestKill));
        }

        [Theory]
        [InlineData("garage", "scene_garage")]
        [InlineData("again", "scene_city_practice")]
        [InlineData("quit", "scene_garage")]
        public void TheResultAndTheOptionsLeadBackToTheGarageOrAgain(string click, string scene)
        {
            SpawnManager spawn = StartPractice("practice-leave-" + click);
            if (click == "quit")
            {
                GameOptionUI options = Object.FindObjectOfType<GameOptionUI>();
                options.ShowOption();
                Assert.True(options.menuObject.activeSelf);
                options.OnClickedQuit();
            }
            else
            {
                // The test waits for the spawn guard to run out so that the 9999 hit reaches the
                // HP and kills the car.
                Assert.True(Host.RunUntil(() => spawn.player.Guard == 0, 4f));
                Hit(spawn.player, 9999);
                Assert.True(Host.RunUntil(() => PracticeUI.Instance.resultMatchUI.gameObject.activeSelf, 4f));
                if (click == "garage") PracticeUI.Instance.resultMatchUI.OnClickedGarage();
                else PracticeUI.Instance.resultMatchUI.OnClickedNextGame();
            }

            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene && (scene == "scene_garage"
                ? GarageSceneController.Instance != null
                : SpawnManager.Instance != spawn && SpawnManager.Instance.player != null), 10f));
        }
    }
}
