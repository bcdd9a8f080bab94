// Combat (issue 12): the main gun and the weapon items, the special, passive and support skills, the
// status effects and their icons, pickups and traps, through the game's own classes. Practice runs
// them offline against an AI car; an online match (a team deathmatch from a custom room, run by the
// host's part with a stand-in second player, MatchGuest) runs them through PlayerControllerNetwork's
// commands and RPCs. The scenes' PracticeContacts delivers shots, flames, beams and pickups to the
// cars as the physics engine would; where a hit needs a contact the scene does not make (a mine
// driven over), the test sends it, standing for the engine.
using System.Collections.Generic;
using System.Linq;
using Example;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    public class CombatTests : System.IDisposable
    {
        public void Dispose()
        {
            MatchHost.SecondPlayer = true;
            SGConfigManager.Instance = new SGConfigManager();
            Host.Reset();
        }

        /// <summary>
        /// Garage (after change, if any, to the guest's profile), the car, practice with the support skill:
        /// runs until the car is on the map.
        /// </summary>
        static PlayerController StartPractice(string uid, int car, System.Action<StandInServer.Profile> change = null, int support = 0)
        {
            TestHost.StartInGarage(uid);
            if (change != null)
            {
                change(TestHost.Profile(uid));
                GarageSceneController old = GarageSceneController.Instance;
                OverloadSFS.Instance.ForceBackToLogin();
                Assert.True(Host.RunUntil(() => GarageSceneController.Instance != null && GarageSceneController.Instance != old
                    && GarageSceneController.Instance.playerPropComp.lbCoin.text != string.Empty, 20f));
            }
            Object.FindObjectsOfType<CarItemComp>().Single(c => c.idxCar == car).OnItemClick();
            GarageSceneController.Instance.OnClickedButtonPlay();
            Object.FindObjectOfType<PlayModeUI>().OnClickedPracticeMode();
            PrepareBattleUI prepare = Object.FindObjectOfType<PrepareBattleUI>();
            prepare.OnClickedChooseSkill();
            Host.Run(0.1f);
            Object.FindObjectsOfType<SkillItemComp>().Single(s => s.skillId == support).OnClickedItem();
            prepare.OnClickedPlayPractice();
            Assert.True(Host.RunUntil(() => SpawnManager.Instance != null && SpawnManager.Instance.player != null
                && SpawnManager.Instance.player.GetCurrentHP > 0, 10f), string.Join("\n", Host.Logs));
            // Away from the pickups of the map: the car takes only those the test gives it.
            SpawnManager.Instance.player.transform.position = new Vector3(0f, 0f, -15f);
            return SpawnManager.Instance.player;
        }

        /// <summary>
        /// The first wave's enemy, holding its fire, with hp HP, standing ahead of the player's car (in
        /// its radar, its flame and its beam); the player's main gun is locked unless mainGun.
        /// </summary>
        static AIController Enemy(PlayerController player, short hp = 1000, bool mainGun = false)
        {
            SpawnManager spawn = SpawnManager.Instance;
            Assert.True(Host.RunUntil(() => spawn.listEnemyInScene.Count > 0, 8f));
            AIController enemy = spawn.listEnemyInScene[0];
            enemy.canFire = false;
            player.carProps.gunner.lockedMainGun = !mainGun;
            Host.Step();
            enemy.transform.position = player.transform.position + player.transform.forward * 10f;
            enemy.maxHP = hp;
            enemy.CurrentHP = hp;
            Host.Step();
            return enemy;
        }

        /// <summary>A pickup of the ITEM pool laid under the car, which takes it; returns the slot of its weapon.</summary>
        static int Pickup(BaseController car, string item)
        {
            Transform pickup = PoolManager.Pools[DefinedPoolName.ITEM].Spawn(item);
            pickup.position = car.transform.position;
            Assert.True(Host.RunUntil(() => !pickup.gameObject.activeSelf, 1f));
            string gun = pickup.GetComponent<BaseItem>().itemNamePrefab;
            int slot = car.carProps.gunner.ListGuns.Keys.ToList().IndexOf(gun);
            return slot >= 0 ? slot : 2 + car.carProps.gunner.ListGrenadeItem.Keys.ToList().IndexOf(gun);
        }

        static int Explosions()
        {
            return Object.FindObjectsOfType<ParticleSystem>().Count(p => p.name.StartsWith("Hit_Explosion"));
        }

        static int HpShown(PlayerController player)
        {
            return int.Parse(player.playerMeInfoUI.lbHP.text.Split('>')[1].Split('/')[0]);
        }

        // ---- main gun and weapon items ----

        [Fact]
        public void TheMachineGunOverheatsAfterItsFireTimeAndFiresAgainAfterAPause()
        {
            PlayerController player = StartPractice("combat-overheat", 0);
            AIController enemy = Enemy(player, 30000, true);
            short shot = player.carProps.gunner.mainGuns[0].bullet.kineticDamage;

            // 41 shots of 0.1 s pass the 4 s of fire; the gun then holds until it has rested 1 s.
            Assert.True(Host.RunUntil(() => enemy.CurrentHP < 30000, 1f));
            List<short> hp = new List<short>();
            for (int i = 0; i < 400; i++) { hp.Add(enemy.CurrentHP); Host.Step(); }
            int pause = hp.FindIndex(h => h == 30000 - 41 * shot);
            Assert.True(pause > 0);
            int resumed = hp.FindIndex(pause, h => h < 30000 - 41 * shot);
            Assert.InRange((resumed - pause) * Host.FrameTime, 1f, 1.3f);
        }

        [Fact]
        public void TheFerrarisFlameBeamBurnsWhileItFiresAndRestsWhenHot()
        {
            PlayerController player = StartPractice("combat-beam", 1);
            AIController enemy = Enemy(player, 30000, true);
            GameObject flame = player.carProps.gunner.mainGuns[0].bullet.gameObject;

            // The flame burns 4 HP every 0.1 s; each frame's shot adds 0.1 s of fire, and at 4 s the beam goes off.
            Assert.True(Host.RunUntil(() => enemy.CurrentHP < 30000, 0.2f));
            Assert.True(Host.RunUntil(() => !flame.activeSelf, 1f));
            short burnt = enemy.CurrentHP;
            Assert.Equal(0, (30000 - burnt) % 4);
            Host.Run(0.9f);
            Assert.Equal(burnt, enemy.CurrentHP);
            Assert.True(Host.RunUntil(() => flame.activeSelf && enemy.CurrentHP < burnt, 0.3f));
        }

        [Theory]
        [InlineData("Item_Rocket", 100)]
        [InlineData("Item_Mortar", 150)]
        [InlineData("Item_RollingBomb", 180)]
        [InlineData("Item_ProximityMine", 200)]
        public void AWeaponItemFiresItsPooledProjectileAtTheEnemy(string item, short damage)
        {
            PlayerController player = StartPractice("combat-weapon-" + item, 0);
            AIController enemy = Enemy(player);
            MainUI.Instance.DoFireWeaponItem(Pickup(player, item));

            BaseProjectile shot = Object.FindObjectsOfType<BaseProjectile>().Single(p => p.Collider != null && p.Collider.enabled && !(p is MachineProjectile));
            if (shot.Target == null)
            {
                // A mine lies where it was dropped: the enemy drives over it.
                enemy.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = shot.Collider });
                shot.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = enemy.carProps.refColliders });
            }
            Assert.True(Host.RunUntil(() => enemy.CurrentHP < 1000, 1f));
            Assert.Equal(1000 - damage, enemy.CurrentHP);
            // It explodes once: its lifetime's timer ends with the hit.
            Host.Run(1.2f);
            Assert.Equal(1, Explosions());
        }

        [Fact]
        public void TheHomingMissileGetsTheBonusOfTheSeekerChip()
        {
            // Seeker Chip at level 3: +7% homing missile damage, on the Van's weapon slot.
            PlayerController player = StartPractice("combat-homing", 0, p =>
            {
                p.Chips[100004] = 3;
                p.CarChips[0] = new[] { new List<int>(), new List<int> { 100004 }, new List<int>() };
            });
            AIController enemy = Enemy(player);
            MainUI.Instance.DoFireWeaponItem(Pickup(player, "Item_HomingMissile"));

            Assert.True(Host.RunUntil(() => enemy.CurrentHP < 1000, 1f));
            Assert.Equal(1000 - (short)(120 * 1.07f), enemy.CurrentHP);
        }

        [Fact]
        public void ThePiercingSkillAddsItsBonusOnceForEachMissileHitInARow()
        {
            // Piercing at its one point: +5% for each missile hit in a row, up to 25%.
            PlayerController player = StartPractice("combat-piercing", 0, p => p.SkillPages[1] = "5:1");
            AIController enemy = Enemy(player, 30000);
            int slot = Pickup(player, "Item_Rocket");

            List<int> hits = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                short hp = enemy.CurrentHP;
                MainUI.Instance.DoFireWeaponItem(slot);
                Assert.True(Host.RunUntil(() => enemy.CurrentHP < hp, 1f));
                hits.Add(hp - enemy.CurrentHP);
                Host.Run(0.7f);
            }
            Assert.Equal(new[] { 100, 105, 110 }, hits);
        }

        // ---- special skills ----

        [Fact]
        public void ASpecialSkillSpendsItsStacksAndWinsOneBackAfterItsCooldown()
        {
            PlayerController player = StartPractice("combat-stacks", 4);
            MainUI ui = MainUI.Instance;
            Assert.Equal("3", ui.lbCurrentStackSpecialSkill.text);

            ui.DoFireSpecialGun();
            ui.DoFireSpecialGun();
            Host.Step();
            // One use, then a second of use cooldown.
            Assert.Equal("2", ui.lbCurrentStackSpecialSkill.text);
            Assert.Equal("1", ui.lbCooldownSpecialSkill.text);
            Assert.True(ui.imgDisableSpecialSkill.gameObject.activeSelf);
            for (int i = 0; i < 2; i++)
            {
                Assert.True(Host.RunUntil(() => ui.lbCooldownSpecialSkill.text == string.Empty, 1.1f));
                Host.Step();
                ui.DoFireSpecialGun();
                Host.Step();
            }
            Assert.Equal(string.Empty, ui.lbCurrentStackSpecialSkill.text);
            Assert.False(player.carProps.gunner.specialSkill.isCanUse());

            // With none left, one comes back after the stack cooldown, 12 s.
            Host.Run(11.5f);
            Assert.Equal(string.Empty, ui.lbCurrentStackSpecialSkill.text);
            Assert.True(Host.RunUntil(() => ui.lbCurrentStackSpecialSkill.text == "1", 1f));
            Assert.True(player.carProps.gunner.specialSkill.isCanUse());
        }

        [Fact]
        public void TheHasteSkillShortensTheStackCooldown()
        {
            // Haste: stacks come back 20% sooner, after 9.6 s instead of 12 s.
            StartPractice("combat-haste", 4, p => p.SkillPages[1] = "15:1");
            MainUI ui = MainUI.Instance;

            ui.DoFireSpecialGun();
            Host.Step();

            // The stack cooldown runs once the use cooldown is over.
            Assert.Equal("2", ui.lbCurrentStackSpecialSkill.text);
            Host.Run(10f);
            Assert.Equal("2", ui.lbCurrentStackSpecialSkill.text);
            Assert.True(Host.RunUntil(() => ui.lbCurrentStackSpecialSkill.text == "3", 1f));
        }

        [Theory]
        [InlineData(0, (StatusEffectsID)0, 600)]        // Van: four missiles of 150
        [InlineData(1, StatusEffectsID.Burning, 6)]      // Ferrari: the flame burns (20 over 3 s)
        [InlineData(2, StatusEffectsID.Burning, 360)]    // Hummer: three spider mines of 120 lock on and burst
        [InlineData(3, (StatusEffectsID)0, 150)]         // BigFoot: the shockwave of its landing
        [InlineData(4, StatusEffectsID.Stun, 80)]        // Tesla: the bolt stuns
        [InlineData(6, StatusEffectsID.Guilty, 20)]      // Police: the guilty mark hurts every 0.5 s
        [InlineData(7, StatusEffectsID.Virus, 20)]       // Ambulance: the virus (100 over 5 s)
        [InlineData(8, (StatusEffectsID)0, 60)]         // Motor: the laser beam
        [InlineData(9, StatusEffectsID.Frost, 50)]       // Ice Cream: the ice sphere freezes
        public void EachCarsSpecialSkillReachesTheEnemy(int car, StatusEffectsID effect, short damage)
        {
            PlayerController player = StartPractice("combat-special-" + car, car);
            AIController enemy = Enemy(player);

            MainUI.Instance.DoFireSpecialGun();

            // The first hit (a critical one does half again: the Motor's passive raises their chance).
            Assert.True(Host.RunUntil(() => enemy.CurrentHP < 1000, 2f));
            if (damage == 600) Assert.True(Host.RunUntil(() => enemy.CurrentHP <= 1000 - damage, 1f));
            Assert.Contains(1000 - enemy.CurrentHP, new[] { damage, damage * 3 / 2 });
            if (effect != 0) Assert.True(enemy.carProps.statusEffectManager.dictEffects.ContainsKey((int)effect));
        }

        [Fact]
        public void TheBigFootsSecondSlamHurtsOnlyTheCarsItReaches()
        {
            PlayerController player = StartPractice("combat-slam-twice", 3);
            SpawnManager.Instance.wave = 2;
            AIController target = Enemy(player);
            AIController beside = SpawnManager.Instance.listEnemyInScene[1];
            beside.canFire = false;
            beside.transform.position = player.transform.position + player.transform.forward * 6f;
            beside.maxHP = 1000;
            beside.CurrentHP = 1000;

            MainUI.Instance.DoFireSpecialGun();
            Assert.True(Host.RunUntil(() => target.CurrentHP < 1000 && beside.CurrentHP < 1000, 2f));
            // The car beside drives away; the second slam reaches the target alone.
            beside.transform.position += player.transform.right * 100f;
            Host.Run(1.5f);
            MainUI.Instance.DoFireSpecialGun();
            Assert.True(Host.RunUntil(() => target.CurrentHP < 850, 2f));
            Host.Run(0.5f);

            Assert.Equal(700, target.CurrentHP);
            Assert.Equal(850, beside.CurrentHP);
        }

        [Fact]
        public void TheMotorsLaserKeepsThePowerUpsDamageBuff()
        {
            PlayerController player = StartPractice("combat-laser-buff", 8);
            AIController enemy = Enemy(player);
            Pickup(player, "Item_PowerUp");

            MainUI.Instance.DoFireSpecialGun();

            // 60 and 25% of it (a critical hit adds half of the 60 again).
            Assert.True(Host.RunUntil(() => enemy.CurrentHP < 1000, 2f));
            Assert.Contains(1000 - enemy.CurrentHP, new[] { 75, 105 });
        }

        [Fact]
        public void TheVansMissilesFlyTheirLifetimeAfterAnEarlierSalvoHit()
        {
            PlayerController player = StartPractice("combat-missiles-lifetime", 0);
            AIController enemy = Enemy(player);
            MainUI.Instance.DoFireSpecialGun();
            Assert.True(Host.RunUntil(() => enemy.CurrentHP <= 1000 - 600, 2f));

            // With the enemy gone from the radar, the next salvo flies on for its 5 s: the first
            // salvo's timers (5 s from its fire) do not despawn the missiles the pool gave again.
            enemy.transform.position = player.transform.position + player.transform.forward * 100f;
            Host.Run(1.5f);
            MainUI.Instance.DoFireSpecialGun();
            Host.Run(4f);
            Assert.Equal(4, Object.FindObjectsOfType<HomingMissileProjectile>().Length);
        }

        [Fact]
        public void TheHummersSpiderMinesExplodeOnceOnTheEnemy()
        {
            PlayerController player = StartPractice("combat-mines-once", 2);
            AIController enemy = Enemy(player);

            MainUI.Instance.DoFireSpecialGun();

            // The three mines burst on the enemy; their lifetime's timers end with the burst.
            Assert.True(Host.RunUntil(() => enemy.CurrentHP <= 1000 - 360, 2f));
            Assert.Equal(3, Explosions());
            Host.Run(1f);
            Assert.Equal(3, Explosions());
        }

        [Fact]
        public void TheHummersSpiderMinesLeaveAnEnemyThatDroveOutOfTheirRange()
        {
            PlayerController player = StartPractice("combat-mines-range", 2);
            AIController enemy = Enemy(player);
            MainUI.Instance.DoFireSpecialGun();
            Assert.True(Host.RunUntil(() => enemy.CurrentHP <= 1000 - 360, 2f));

            // The enemy drives 30 m away: the next mines land and find no target in their 10 m.
            enemy.transform.position = player.transform.position + player.transform.forward * 30f;
            Host.Run(1f);
            MainUI.Instance.DoFireSpecialGun();
            Host.Run(0.8f);
            Assert.Equal(3, Object.FindObjectsOfType<SpiderMine>().Count(m => m.Target == null));
        }

        [Theory]
        [InlineData(0, "Item_Mortar", (StatusEffectsID)0, 150)]   // the mortar's blast
        [InlineData(4, null, StatusEffectsID.Stun, 0)]             // the Tesla bolt chains to it
        [InlineData(9, null, StatusEffectsID.Slow, 0)]             // the ice sphere's splash
        public void AHitsSplashReachesTheEnemyBesideItsTarget(int car, string item, StatusEffectsID effect, short damage)
        {
            PlayerController player = StartPractice("combat-splash-" + car, car);
            SpawnManager.Instance.wave = 2;
            AIController target = Enemy(player);
            AIController beside = SpawnManager.Instance.listEnemyInScene[1];
            beside.canFire = false;
            beside.transform.position = target.transform.position + player.transform.right * 3f;
            beside.maxHP = 1000;
            beside.CurrentHP = 1000;

            if (item == null) MainUI.Instance.DoFireSpecialGun();
            else MainUI.Instance.DoFireWeaponItem(Pickup(player, item));

            Assert.True(Host.RunUntil(() => target.CurrentHP < 1000, 1f));
            Host.Run(0.5f);
            if (damage > 0) Assert.Equal(1000 - damage, beside.CurrentHP);
            if (effect != 0) Assert.True(beside.carProps.statusEffectManager.dictEffects.ContainsKey((int)effect));
            // and leaves out the car hit: the ice sphere freezes it, it does not slow it too.
            if (effect == StatusEffectsID.Slow) Assert.False(target.carProps.statusEffectManager.dictEffects.ContainsKey((int)effect));
        }

        [Theory]
        [InlineData(4, StatusEffectsID.Stun)]   // the Tesla bolt's chain
        [InlineData(9, StatusEffectsID.Slow)]   // the ice sphere's splash
        public void ALaterHitsSplashLeavesOutTheCarThatDroveAway(int car, StatusEffectsID effect)
        {
            PlayerController player = StartPractice("combat-splash-again-" + car, car);
            SpawnManager.Instance.wave = 2;
            AIController target = Enemy(player);
            AIController beside = SpawnManager.Instance.listEnemyInScene[1];
            beside.canFire = false;
            beside.transform.position = target.transform.position + player.transform.right * 3f;
            MainUI.Instance.DoFireSpecialGun();
            Assert.True(Host.RunUntil(() => beside.carProps.statusEffectManager.dictEffects.ContainsKey((int)effect), 1f));

            // The car beside drives away; once its effect has ended, the next hit's splash leaves it out.
            beside.transform.position = target.transform.position + player.transform.right * 30f;
            Assert.True(Host.RunUntil(() => !beside.carProps.statusEffectManager.dictEffects.ContainsKey((int)effect), 4f));
            short hp = target.CurrentHP;
            MainUI.Instance.DoFireSpecialGun();
            Assert.True(Host.RunUntil(() => target.CurrentHP < hp, 1f));
            Host.Run(0.5f);
            Assert.False(beside.carProps.statusEffectManager.dictEffects.ContainsKey((int)effect));
        }

        [Fact]
        public void TheIceSpheresSplashReachesAsFarAsTheSkillsRadius()
        {
            // A balance of 8 m for the ice sphere's splash (the data file has 2 m).
            ConfigSpecialSkillRecord ice = SGConfigManager.configSpecialSkill.GetSkillByName("IceCreamSpecialSkill");
            float radius = ice.radiusImpact;
            ice.radiusImpact = 8f;
            try
            {
                PlayerController player = StartPractice("combat-splash-radius", 9);
                SpawnManager.Instance.wave = 2;
                AIController target = Enemy(player);
                AIController beside = SpawnManager.Instance.listEnemyInScene[1];
                beside.canFire = false;
                beside.transform.position = target.transform.position + player.transform.right * 6f;

                MainUI.Instance.DoFireSpecialGun();

                Assert.True(Host.RunUntil(() => target.CurrentHP < 1000, 1f));
                Host.Run(0.5f);
                Assert.True(beside.carProps.statusEffectManager.dictEffects.ContainsKey((int)StatusEffectsID.Slow));
            }
            finally
            {
                ice.radiusImpact = radius;
            }
        }

        [Fact]
        public void TheAssassinsStealthHidesItUntilItFires()
        {
            PlayerController player = StartPractice("combat-stealth", 5);
            AIController enemy = Enemy(player);
            Host.Step();
            Assert.Contains(player.transform, enemy.carProps.listRadarTarget);

            MainUI.Instance.DoFireSpecialGun();
            Host.Step();

            Assert.True(player.carProps.isInvisible);
            Assert.DoesNotContain(player.transform, enemy.carProps.listRadarTarget);
            Assert.True(EffectIcon.Instance.dictEffectIcons.ContainsKey((int)EFFECT_ICON_ENUM.STEALTH_SKILL));
            // The stealth lasts its 6 s; firing ends it at once.
            Host.Run(2f);
            Assert.True(player.carProps.isInvisible);
            MainUI.Instance.DoFireWeaponItem(Pickup(player, "Item_Rocket"));
            Host.Step();
            Assert.False(player.carProps.isInvisible);
            Assert.False(EffectIcon.Instance.dictEffectIcons.ContainsKey((int)EFFECT_ICON_ENUM.STEALTH_SKILL));
            // and the enemy's radar finds it again.
            Host.Step();
            Assert.Contains(player.transform, enemy.carProps.listRadarTarget);
        }

        // ---- status effects ----

        [Fact]
        public void BurningTicksOverItsDurationAndTheSlowEndsWithIt()
        {
            PlayerController player = StartPractice("combat-burning", 1);
            AIController enemy = Enemy(player);
            RCCCarControllerV2 car = enemy.CarController;

            MainUI.Instance.DoFireSpecialGun();

            // The flame slows the car to 70% and sets it burning: 20 over 3 s, a tick a second.
            Assert.True(Host.RunUntil(() => enemy.CurrentHP < 1000, 1f));
            Assert.Equal(car.originSpeed * 0.7f, car.maxspeed, 3);
            Assert.True(enemy.carProps.particleBurning.activeSelf);
            List<short> ticks = new List<short> { enemy.CurrentHP };
            for (int i = 0; i < 4; i++)
            {
                Host.Run(1f);
                ticks.Add(enemy.CurrentHP);
            }
            Assert.Equal(new short[] { 994, 988, 982, 982, 982 }, ticks);
            Assert.False(enemy.carProps.particleBurning.activeSelf);
            Assert.Equal(car.originSpeed, car.maxspeed);
            Assert.Empty(enemy.carProps.statusEffectManager.dictEffects);
        }

        [Fact]
        public void TheVirusTicksOverItsDurationAndItsShareHealsTheAmbulance()
        {
            PlayerController player = StartPractice("combat-virus", 7);
            AIController enemy = Enemy(player);
            Assert.True(Host.RunUntil(() => player.Guard == 0, 4f));
            player.CurrentHP -= 100;

            MainUI.Instance.DoFireSpecialGun();

            // 100 over 5 s: 20 a second, 2 of which (10%, the Ambulance passive) heal the caster.
            List<short> ticks = new List<short>();
            for (int i = 0; i < 6; i++)
            {
                ticks.Add(enemy.CurrentHP);
                Host.Run(1f);
            }
            Assert.Equal(new short[] { 980, 960, 940, 920, 900, 900 }, ticks);
            Assert.Equal(player.maxHP - 100 + 5 * 2, player.CurrentHP);
            Assert.Empty(enemy.carProps.statusEffectManager.dictEffects);
        }

        [Fact]
        public void TheGuiltyMarkEndsWithItsCastersDeathWithoutAnotherTick()
        {
            PlayerController player = StartPractice("combat-guilty-caster", 6);
            AIController enemy = Enemy(player);

            MainUI.Instance.DoFireSpecialGun();
            Assert.True(Host.RunUntil(() => enemy.CurrentHP == 980, 1f));
            // Between two ticks of 0.5 s, the Police car dies: the mark ends at once.
            Host.Run(0.2f);
            player.CurrentHP = 0;
            Host.Step();
            Assert.False(enemy.carProps.statusEffectManager.dictEffects.ContainsKey((int)StatusEffectsID.Guilty));

            Host.Run(1f);
            Assert.Equal(980, enemy.CurrentHP);
        }

        [Fact]
        public void AStunHoldsTheCarAndItsIconShowsUntilItEnds()
        {
            PlayerController player = StartPractice("combat-stun", 0);
            AIController enemy = Enemy(player);

            Stun(player, enemy, 2f);

            Assert.True(player.CarController.rigid.isKinematic);
            Assert.False(player.GetComponent<CarUserControl>().enabled);
            Assert.False(MainUI.Instance.enabled);
            Assert.True(EffectIcon.Instance.dictEffectIcons.ContainsKey((int)StatusEffectsID.Stun));
            // A second stun a second later starts the icon's time again.
            Host.Run(1f);
            Stun(player, enemy, 2f);
            Host.Run(1.5f);
            Assert.True(EffectIcon.Instance.dictEffectIcons.ContainsKey((int)StatusEffectsID.Stun));
            Host.Run(0.6f);
            Assert.False(player.CarController.rigid.isKinematic);
            Assert.True(player.GetComponent<CarUserControl>().enabled);
            Assert.True(MainUI.Instance.enabled);
            Assert.False(EffectIcon.Instance.dictEffectIcons.ContainsKey((int)StatusEffectsID.Stun));
        }

        /// <summary>A Tesla bolt of the enemy hits car, as the physics engine reports it.</summary>
        static void Stun(BaseController car, AIController enemy, float duration)
        {
            TeslaProjectile bolt = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn("TeslaProjectile").GetComponent<TeslaProjectile>();
            bolt.OwnerId = enemy.id;
            bolt.kineticDamage = 0;
            bolt.stunDuration = duration;
            bolt.statusEffect.Clear();
            bolt.DoAfterFire();
            car.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = bolt.Collider });
        }

        [Fact]
        public void A3DLabelFadesInAtFullSizeThenRises()
        {
            TestHost.StartClient("combat-3d-label");
            GameObject label = new GameObject("Label3D");
            TMPro.TextMeshPro text = label.AddComponent<TMPro.TextMeshPro>();
            // The character's quad, as TextMesh Pro lays it out.
            text.textInfo.characterInfo = new[] { new TMPro.TMP_CharacterInfo { character = 'A', vertexIndex = 0 } };
            text.textInfo.meshInfo[0].colors32 = new Color32[4];
            text.mesh.vertices = new[] { new Vector3(-1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(1, -1, 0) };
            text.textInfo.characterCount = 1;
            label.AddComponent<TextMeshAnim>();
            Host.Run(1f); // 0.6 s of fade-in, then the fade-out rises 0.05 a frame

            Vector3 corner = text.mesh.vertices[2];
            Assert.Equal(1f, corner.x, 2);
            Assert.True(corner.y > 1.5f, corner.ToString());
        }

        // ---- passive and support skills, pickups ----

        [Fact]
        public void TheHummersRampageRaisesItsMineDamageOnAKill()
        {
            PlayerController player = StartPractice("combat-rampage", 2);
            AIController enemy = Enemy(player, 100, true);
            HummerSpecialSkill mines = (HummerSpecialSkill)player.carProps.gunner.specialSkill;

            Assert.True(Host.RunUntil(() => player.CountKilled == 1, 5f));

            Assert.Equal(0.1f, mines.rateMineDamage, 3);
            Assert.True(EffectIcon.Instance.dictEffectIcons.ContainsKey(9));
        }

        [Fact]
        public void ThePolicesLockdownDisablesTheCarThatHitItWithAMissile()
        {
            PlayerController player = StartPractice("combat-lockdown", 6);
            AIController enemy = Enemy(player);
            Pickup(enemy, "Item_Rocket");
            enemy.canFire = true;

            Assert.True(Host.RunUntil(() => enemy.isDisableSkill, 3f));
            Assert.True(enemy.carProps.statusEffectManager.dictEffects.ContainsKey((int)StatusEffectsID.Disable));
        }

        [Theory]
        [InlineData("Item_Health")]
        [InlineData("Item_PowerUp")]
        public void ASupportPickupRestoresHpOrRaisesTheDamage(string item)
        {
            PlayerController player = StartPractice("combat-support-" + item, 0);
            AIController enemy = Enemy(player);
            Assert.True(Host.RunUntil(() => player.Guard == 0, 4f));
            player.CurrentHP -= 400;

            Pickup(player, item);
            Host.Run(0.5f);
            player.carProps.gunner.lockedMainGun = false;
            Assert.True(Host.RunUntil(() => enemy.CurrentHP < 1000, 1f));

            bool health = item == "Item_Health";
            Assert.Equal(player.maxHP - (health ? 100 : 400), HpShown(player));
            Assert.Equal(health ? 1000 - 20 : 1000 - 25, enemy.CurrentHP);
            Assert.Equal(!health, player.carProps.highDamage != null && player.carProps.highDamage.activeSelf);
        }

        [Theory]
        [InlineData(Skills.Shield)]
        [InlineData(Skills.Nitro)]
        [InlineData(Skills.Repair)]
        [InlineData(Skills.JammingDevice)]
        public void TheSupportSkillWorksWhileItLastsThenWaitsForItsCooldown(Skills support)
        {
            PlayerController player = StartPractice("combat-support-skill-" + support, 0, null, (int)support);
            Assert.True(Host.RunUntil(() => player.Guard == 0, 4f));
            player.CurrentHP -= 400;
            Host.Run(0.5f);
            MainUI ui = MainUI.Instance;
            int icon = SGConfigManager.configEffect.Records.Single(e => e.iconSupportSkill == player.ActiveSkill.iconName).id;

            ui.UseSupportSkill();
            Host.Run(0.5f);

            // Its effect and its icon while it lasts (5 s)...
            Assert.True(EffectIcon.Instance.dictEffectIcons.ContainsKey(icon));
            Assert.Equal(support == Skills.Shield ? 500 : 0, player.Guard);
            Assert.Equal(support == Skills.Shield, player.carProps.shield.activeSelf);
            Assert.Equal(player.CarController.originSpeed * (support == Skills.Nitro ? 1.5f : 1f), player.CarController.maxspeed);
            Assert.Equal(support == Skills.Nitro, player.carProps.particleSpeed.activeSelf);
            Assert.Equal(player.maxHP - 400 + (support == Skills.Repair ? 60 : 0), HpShown(player));
            Host.Run(5f);
            Assert.Equal(player.maxHP - 400 + (support == Skills.Repair ? 5 * 60 : 0), HpShown(player));
            Assert.False(EffectIcon.Instance.dictEffectIcons.ContainsKey(icon));
            Assert.Equal(0, player.Guard);
            Assert.Equal(player.CarController.originSpeed, player.CarController.maxspeed);

            // ...then its cooldown runs on the button; a use meanwhile does nothing.
            Assert.True(ui.cooldownSupportSkill.fillAmount > 0f);
            ui.UseSupportSkill();
            Host.Step();
            Assert.False(EffectIcon.Instance.dictEffectIcons.ContainsKey(icon));
            Assert.True(Host.RunUntil(() => ui.cooldownSupportSkill.fillAmount == 0f, player.ActiveSkill.timeCooldown));
            ui.UseSupportSkill();
            Host.Step();
            Assert.True(EffectIcon.Instance.dictEffectIcons.ContainsKey(icon));
        }

        // ---- online: a team deathmatch against the stand-in second player ----

        static PlayerControllerNetwork Me { get { return PlayerControllerNetwork.playerMeObject; } }

        /// <summary>
        /// The player creates a team room, a guest joins, the player chooses the support skill and
        /// starts it: runs until both cars are on the map (the guest's car of carIndex, 10 m ahead of
        /// the player's) and the player's spawn guard is up; the player's main gun is locked.
        /// </summary>
        static MatchGuest StartMatch(string uid, short carIndex = 0, int support = 0, int playerCar = 0)
        {
            GarageSceneController garage = TestHost.StartInGarage(uid);
            Object.FindObjectsOfType<CarItemComp>().Single(c => c.idxCar == playerCar).OnItemClick();
            GuestClient other = new GameObject(uid + "-guest").AddComponent<GuestClient>();
            other.Login(uid + "-guest");
            Assert.True(Host.RunUntil(() => other.LoggedIn && other.Sfs.LastJoinedRoom != null, 5f));
            garage.OnClickedButtonPlay();
            garage.gameModeUI.GetComponent<PlayModeUI>().OnClickedBtnCustom();
            GameObject.Find("GarageUI/ListCustomRoomUI/BtnCreateRoom").GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            Host.Run(0.1f);
            garage.createRoomUI.OnClickedSelectMode(1);
            garage.createRoomUI.OnClickedCreateRoom();
            Assert.True(Host.RunUntil(() => garage.customRoomUI.gameObject.activeSelf, 5f));
            other.JoinCustomRoom();
            garage.prepareBattleUI.OnClickedChooseSkill();
            Host.Run(0.5f);
            Object.FindObjectsOfType<SkillItemComp>().Single(s => s.skillId == support).OnClickedItem();
            MatchHost.SecondPlayer = false;
            garage.customRoomUI.OnClickStartGame();
            Assert.True(Host.RunUntil(() => Me != null && Me.unetId != 0, 40f), string.Join("\n", Host.Logs));
            MatchGuest guest = MatchGuest.Join(OverloadSFS.uServerPort, OverloadSFS.Instance.SFS.JoinedRooms.Find(r => r.IsGame));
            guest.carIndex = carIndex;
            Assert.True(Host.RunUntil(() => guest.Car != null && guest.Car.CompareTag("Enemy") && Me.guard > 0, 5f));
            Me.carProps.gunner.lockedMainGun = true;
            guest.Car.transform.position = Me.transform.position + Me.transform.forward * 10f;
            Host.Step();
            return guest;
        }

        [Fact]
        public void OnlineTheGuardTakesTheShotsFirstThenTheServerTakesTheHpToTheKill()
        {
            MatchGuest guest = StartMatch("combat-online-hits");
            PlayerInfoUI hud = Me.playerMeInfoUI;

            // The guest's client aims at the player: its car fires on every client, the player's
            // client takes the hits and reports them (CmdSendDamage), the server sends the HP back.
            guest.Target(Me.unetId);
            Assert.True(Host.RunUntil(() => Me.guard < 500, 1f));
            Assert.Equal(1300, Me.currentHP);
            Assert.Equal(Me.guard / 1000f, hud.guardBar.fillAmount, 3);
            Assert.True(Me.carProps.shield.activeSelf);
            Assert.True(Host.RunUntil(() => Me.currentHP < 1300, 5f));
            Assert.Equal(0, Me.guard);
            Assert.False(Me.carProps.shield.activeSelf);
            guest.Target(0);
            Host.Run(0.5f);
            Assert.StartsWith("<color=#FFFFFF>" + Me.currentHP + "/", hud.lbHP.text);

            guest.Target(Me.unetId);
            Assert.True(Host.RunUntil(() => Me.countDead == 1, 20f));
            Assert.Equal(1, guest.Car.countKilled);
            Assert.Equal("1", RankingManager.Instance.lbScoreTeamB.text);
            Assert.True(Host.RunUntil(() => HudTextNotifyUI.Instance.killNotifyObj.gameObject.activeSelf, 1f));
            Assert.Contains(guest.uid + "</color></b></size> <i>has slain</i>", HudTextNotifyUI.Instance.killNotifyObj.text);
        }

        [Theory]
        [InlineData(0, 600, (StatusEffectsID)0)]         // Van: the missile salvo
        [InlineData(4, 80, StatusEffectsID.Stun)]        // Tesla: the bolt, and its stun
        [InlineData(3, 150, (StatusEffectsID)0)]         // BigFoot: the shockwave of its landing
        [InlineData(9, 50, StatusEffectsID.Frost)]       // Ice Cream: the sphere, and its freeze (CmdFreeze)
        public void OnlineTheGuestsSpecialSkillHitsThePlayerThroughTheServer(short car, short damage, StatusEffectsID effect)
        {
            MatchGuest guest = StartMatch("combat-online-special-" + car, car);
            Assert.True(Host.RunUntil(() => Me.guard == 0, 4f));
            Host.Run(0.5f);

            // The server tells every client to use it (RpcUseSpecialSkill); the player's client takes
            // the hits (CmdSendDamage) and asks the server for the bolt's stun (CmdStun, RpcStun).
            guest.UseSpecialSkill(Me.unetId);

            Assert.True(Host.RunUntil(() => Me.currentHP <= 1300 - damage, 2f));
            Assert.Equal(1300 - damage, Me.currentHP);
            if (effect != 0)
            {
                Assert.True(Me.carProps.statusEffectManager.dictEffects.ContainsKey((int)effect));
                Assert.False(MainUI.Instance.enabled);
                Assert.False(Me.GetComponent<CarUserControlNetwork>().enabled);
                Assert.True(EffectIcon.Instance.dictEffectIcons.ContainsKey((int)effect));
                Assert.True(Host.RunUntil(() => MainUI.Instance.enabled, 2.5f));
                Assert.True(Me.GetComponent<CarUserControlNetwork>().enabled);
                Assert.Empty(Me.carProps.statusEffectManager.dictEffects);
            }
        }

        [Fact]
        public void OnlineTheGuestsMortarShellHurtsThePlayerOnce()
        {
            MatchGuest guest = StartMatch("combat-online-mortar");
            Assert.True(Host.RunUntil(() => Me.guard == 0, 4f));
            Host.Run(0.5f);

            // A shell of the guest's lands beside the player's car, as the physics engine reports it.
            MortarProjectile shell = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn("MortarProjectile").GetComponent<MortarProjectile>();
            shell.OwnerId = guest.unetId;
            shell.kineticDamage = 0;
            shell.explosiveDamage = 150;
            shell.transform.position = Me.transform.position;
            shell.DoAfterFire();
            shell.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = GameObject.FindGameObjectWithTag("Ground").GetComponent<Collider>(), contacts = new ContactPoint[1] });

            Assert.True(Host.RunUntil(() => Me.currentHP < 1300, 2f));
            Host.Run(0.5f);
            Assert.Equal(1300 - 150, Me.currentHP);
        }

        [Fact]
        public void OnlineThePlayersSpecialSkillGoesThroughTheServerAndSpendsAStack()
        {
            MatchGuest guest = StartMatch("combat-online-special");
            Assert.True(Host.RunUntil(() => Me.targetId == guest.unetId, 1f));
            int missiles = Object.FindObjectsOfType<HomingMissileProjectile>().Length;

            MainUI.Instance.DoFireSpecialGun();
            Host.Step();

            Assert.Equal("2", MainUI.Instance.lbCurrentStackSpecialSkill.text);
            Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<HomingMissileProjectile>().Count(m => m.Target == guest.Car.transform) > 0, 1f));
            Assert.True(MainUI.Instance.imgDisableSpecialSkill.gameObject.activeSelf);
        }

        [Fact]
        public void OnlineThePlayersSpiderMinesLockOnTheGuestThroughTheServer()
        {
            MatchGuest guest = StartMatch("combat-online-mines", playerCar: 2);
            guest.Car.transform.position = Me.transform.position + Me.transform.forward * 5f;
            Assert.True(Host.RunUntil(() => Me.guard == 0, 4f));

            // The player's client finds the guest's car near its landed mines and asks the server (CmdMineTarget),
            // which sends every client the mines' target (RpcMineTarget).
            MainUI.Instance.DoFireSpecialGun();
            Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<SpiderMine>().Length == 3
                && Object.FindObjectsOfType<SpiderMine>().All(m => m.Target != null && m.Target.root == guest.Car.transform), 1.5f));

            // The guest drives 30 m away: the next mines find no target in their 10 m.
            guest.Car.transform.position = Me.transform.position + Me.transform.forward * 30f;
            Host.Run(1.5f);
            MainUI.Instance.DoFireSpecialGun();
            Host.Run(0.8f);
            Assert.Equal(3, Object.FindObjectsOfType<SpiderMine>().Count(m => m.Target == null));
        }

        [Fact]
        public void OnlineAWeaponPickupGoesThroughTheServerAndItsShotsToo()
        {
            MatchGuest guest = StartMatch("combat-online-weapon");
            BaseItem pickup = Object.FindObjectsOfType<BaseItem>().First(i => i.CompareTag("Item") && i.itemType == ItemType.Weapon);
            uint pickupId = pickup.GetComponent<NetworkIdentity>().netId.Value;
            Me.transform.position = pickup.transform.position;
            guest.Car.transform.position = Me.transform.position + Me.transform.forward * 10f;

            // CmdAddGunWeaponItem: the server gives the gun to every client and takes the pickup away.
            GunnerController gunner = Me.carProps.gunner;
            Assert.True(Host.RunUntil(() => gunner.ListGuns.Count + gunner.ListGrenadeItem.Count == 1, 1f));
            Assert.Null(NetworkServer.FindLocalObject(new NetworkInstanceId(pickupId)));
            BaseGun gun = gunner.ListGuns.Count == 1 ? gunner.ListGuns.Values.Single() : gunner.ListGrenadeItem.Values.Single();
            int slot = gunner.ListGuns.Count == 1 ? 0 : 2;
            TMPro.TextMeshProUGUI amount = (slot == 0 ? Me.listSlotItemUI[0] : Me.listSlotGrenadeUI[0]).transform.Find("amount_Extra").GetComponent<TMPro.TextMeshProUGUI>();
            Assert.Equal(gun.CurrentAmmo.ToString(), amount.text);
            int ammo = gun.CurrentAmmo;

            // CmdFireWeaponItem: the server tells every client to fire it.
            MainUI.Instance.DoFireWeaponItem(slot);
            Host.Step();
            Assert.Equal((ammo - 1).ToString(), amount.text);
            Assert.Contains(Object.FindObjectsOfType<BaseProjectile>(), p => p.Collider != null && p.Collider.enabled && p.OwnerId == Me.unetId && !(p is MachineProjectile));
        }

        [Fact]
        public void OnlineASupportPickupHealsOrPowersUpThroughTheServer()
        {
            MatchGuest guest = StartMatch("combat-online-support");
            Assert.True(Host.RunUntil(() => Me.guard == 0, 4f));
            guest.HitPlayer(500);
            Assert.True(Host.RunUntil(() => Me.currentHP == 800, 1f));
            BaseItem pickup = Object.FindObjectsOfType<BaseItem>().First(i => i.CompareTag("Item") && i.itemType == ItemType.Support);
            bool health = pickup.recoverHP_Percent > 0;

            // CmdGetSupportItem: the server restores the HP (configItem: 300) or sends the damage
            // buff (25% for 10 s) to every client.
            Me.transform.position = pickup.transform.position;
            Assert.True(Host.RunUntil(() => !pickup.gameObject.activeInHierarchy, 1f));
            Host.Run(0.5f);

            Assert.Equal(health ? 1100 : 800, Me.currentHP);
            Assert.StartsWith("<color=#FFFFFF>" + Me.currentHP + "/", Me.playerMeInfoUI.lbHP.text);
            Assert.Equal(health ? 0f : 0.25f, Me.carProps.gunner.mainGuns[0].bullet.rateItemBuffDamage);
        }

        [Theory]
        [InlineData(Skills.Shield)]
        [InlineData(Skills.Repair)]
        public void OnlineTheSupportSkillGoesThroughTheServer(Skills support)
        {
            MatchGuest guest = StartMatch("combat-online-" + support, 0, (int)support);
            Assert.True(Host.RunUntil(() => Me.guard == 0, 4f));
            guest.HitPlayer(500);
            Assert.True(Host.RunUntil(() => Me.currentHP == 800, 1f));

            // CmdUseActiveSkill, RpcUseActiveSkill; the repair asks the server (CmdRepairSkill).
            MainUI.Instance.UseSupportSkill();
            Host.Run(1.5f);

            Assert.Equal(support == Skills.Shield ? 500 : 0, Me.guard);
            Assert.Equal(support == Skills.Repair ? 800 + 2 * 60 : 800, Me.currentHP);
            Assert.True(MainUI.Instance.cooldownSupportSkill.fillAmount > 0.9f);
        }
    }
}
