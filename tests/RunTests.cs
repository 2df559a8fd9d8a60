/*
 * Drives simulated runs to check that the Void Hive portal appears only on the configured stage of
 * a run with the expansion both enabled and owned, and that entering the hive loads itmoon with
 * the boss fight controller, no teleporter, no director budget and boss music. The fight tests
 * then follow the towers keeping the boss immune while mini barnacle waves arrive, and the boss
 * death firing a pulling bomb, killing monsters, stopping music and opening the exits and a drop.
 * The remaining tests cover death rewards scaling with stages cleared, how Utils.DirectorSpawn
 * builds requests for each spawn card kind, and Utils.KillAllEnemies sparing teams other than
 * Monster.
 */
using System.Linq;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace SVoidBarnacle.Tests
{
    public class RunTests
    {
        /// <summary>
        /// True when an interactable with the "Enter Void Hive" prompt exists in the current stage.
        /// </summary>
        private static bool PortalStands => Game.Interactable("Enter Void Hive");

        [Fact]
        public void PortalAppearsOnTheConfiguredStageWithBothExpansions()
        {
            // With the count set to 2, the portal is absent on the first two stages, present once
            // stageClearCount reaches 2, and gone again at 3, so it follows the exact count rather
            // than lingering on later stages.
            Game.Load(("Required Stage Clear Count for Portal Spawn", "2"));
            Run run = Game.StartRun(1);
            Assert.False(PortalStands);
            run.AdvanceStage(run.nextStageScene);
            Assert.False(PortalStands);
            run.AdvanceStage(run.nextStageScene);
            Assert.Equal(2, run.stageClearCount);
            Assert.True(PortalStands);
            Assert.Equal("Void Hive Portal", Game.Interactable("Enter Void Hive").GetComponent<GenericDisplayNameProvider>().displayToken);
            run.AdvanceStage(run.nextStageScene);
            Assert.False(PortalStands);

            foreach (bool dlc1 in new[] { false, true })
            {
                // The first pass has the expansion owned but DLC1 off; the second has DLC1 on but
                // the expansion not owned. In either case no portal appears at the configured
                // count.
                run = Game.StartRun(1, dlc1, ownExpansion: !dlc1);
                run.AdvanceStage(run.nextStageScene);
                run.AdvanceStage(run.nextStageScene);
                Assert.Equal(2, run.stageClearCount);
                Assert.False(PortalStands);
            }
        }

        [Fact]
        public void VoidHiveStartsTheFight()
        {
            Game.Load();
            Game.EnterVoidHive(1);

            Assert.Equal("itmoon", Stage.instance.sceneDef.cachedName);
            Assert.True(Stage.instance.GetComponent<SVoidBarnacleBossFightController>());
            SceneDirector director = Object.FindObjectsOfType<SceneDirector>().Single();
            Assert.Null(director.teleporterSpawnCard);
            // A zero sum means neither monsters nor interactables get any budget in the hive.
            Assert.Equal(0, director.monsterCredit + director.interactableCredit);
            Assert.Empty(Object.FindObjectsOfType<CombatDirector>());
            Assert.False(Game.Interactable("Activate Teleporter"));
            // The boss music event is tracked under the id held in MainPlugin.playingMusic.
            Assert.Equal(MainPlugin.Play_SVB_BossMusic, AkSoundEngine.playingEvents[MainPlugin.playingMusic]);

            // The boss group is still absent after 11.9 of Host.Run time and present by 12.1, so
            // the boss arrives in between.
            Host.Run(11.9f);
            Assert.Empty(Object.FindObjectsOfType<BossGroup>());
            Host.Run(0.2f);
            Assert.Equal("Super Void Barnacle", Object.FindObjectsOfType<BossGroup>().Single().bestObservedName);
            Assert.Single(Game.Spawned("SBarnacleBossSpawnEffect"));
            Assert.Single(Game.Bodies("SuperVoidBarnacleBody"));
            CharacterBody[] towers = Game.Bodies("VoidTowerBody");
            Assert.Equal(8, towers.Length);
            // Height is dropped, so each tower's horizontal distance from the world origin must
            // fall between 175 and 181, forming a ring around the centre.
            Assert.All(towers, t => Assert.InRange(new Vector3(t.transform.position.x, 0f, t.transform.position.z).magnitude, 175f, 181f));
        }

        [Fact]
        public void MusicStaysOffWhenDisabled()
        {
            Game.Load();
            // disableMusic is static and shared by every test, so the finally block restores it
            // for the tests that follow.
            MainPlugin.disableMusic = true;
            try
            {
                Game.EnterVoidHive(1);
                Assert.Empty(AkSoundEngine.playingEvents);
            }
            finally
            {
                MainPlugin.disableMusic = false;
            }
        }

        [Fact]
        public void TowersGuardTheBossAndWavesComeWhileTheyStand()
        {
            Game.Load(("Mini Barnacle Spawn Count Per Player", "2"), ("Mini Barnacle Spawn Delay", "20"));
            Game.EnterVoidHive(2);
            Host.Run(12.1f);

            CharacterBody boss = Game.Bodies("SuperVoidBarnacleBody").Single();
            Assert.True(boss.HasBuff(RoR2Content.Buffs.Immune));
            boss.healthComponent.TakeDamage(new DamageInfo { damage = 500f });
            // While immune, 500 damage leaves the boss at full health.
            Assert.Equal(boss.healthComponent.fullHealth, boss.healthComponent.health);
            var objectives = InstanceTracker.GetInstancesList<GenericObjectiveProvider>();
            // There is one objective per tower, all at height 8, and the towers themselves are not
            // immune.
            Assert.Equal(8, objectives.Count);
            Assert.DoesNotContain(Game.Bodies("VoidTowerBody"), t => t.HasBuff(RoR2Content.Buffs.Immune));
            Assert.All(objectives, o => Assert.Equal(("Destroy Void Tower", 8f), (o.objectiveToken, o.transform.position.y)));
            // Two players with 2 barnacles per player give 4 in the first wave; by 20.1 of total
            // time, with the delay set to 20, a second wave brings the count to 8.
            Assert.Equal(4, Game.Bodies("VoidBarnacleBody").Length);
            Host.Run(8f);
            Assert.Equal(8, Game.Bodies("VoidBarnacleBody").Length);

            CharacterBody[] towers = Game.Bodies("VoidTowerBody");
            towers[0].healthComponent.Suicide();
            // One step is enough for the dead tower to be destroyed and its homing death
            // projectile to spawn; the boss stays immune while seven towers remain.
            Host.Step();
            Assert.False(towers[0]);
            GameObject bomb = Game.Spawned("VoidTowerDeathProjectile").Single();
            Assert.True(bomb.GetComponent<ProjectileSteerTowardTarget>());
            Assert.True(boss.HasBuff(RoR2Content.Buffs.Immune));
            foreach (CharacterBody tower in towers.Skip(1))
            {
                tower.healthComponent.Suicide();
            }
            Host.Run(0.1f);
            // Immunity is dropped within 0.1 once all eight towers are dead.
            Assert.False(boss.HasBuff(RoR2Content.Buffs.Immune));
            Host.Run(20f);
            // With no towers left, 20 more seconds bring no new wave, so the count stays at 8.
            Assert.Equal(8, Game.Bodies("VoidBarnacleBody").Length);
        }

        [Fact]
        public void BossDeathPullsClearsAndRewards()
        {
            Game.Load();
            Game.EnterVoidHive(1);
            Host.Run(12.1f);
            foreach (CharacterBody tower in Game.Bodies("VoidTowerBody"))
            {
                tower.healthComponent.Suicide();
            }
            Host.Run(0.1f);
            CharacterBody boss = Game.Bodies("SuperVoidBarnacleBody").Single();
            CharacterBody player = Game.Player(0);
            Assert.NotEmpty(Game.Bodies("VoidBarnacleBody"));

            // The attacker is the player so the kill is credited to them.
            boss.healthComponent.TakeDamage(new DamageInfo { damage = 1e6f, attacker = player.gameObject });
            Host.Run(0.1f);
            Assert.Empty(AkSoundEngine.playingEvents);
            GameObject bomb = Game.Spawned("SBarnacleBossDeathProjectile").Single();
            Assert.Equal(80f, bomb.GetComponent<ProjectileImpactExplosion>().blastRadius);
            // Only bodies on the Monster team are checked; after the boss dies, none of them is
            // left alive.
            Assert.DoesNotContain(Object.FindObjectsOfType<CharacterBody>(), b => b.teamComponent.teamIndex == TeamIndex.Monster && b.healthComponent.alive);
            float distance = Vector3.Distance(player.transform.position, bomb.transform.position);
            Host.Run(1f);
            // Within one second the player ends up more than 1 unit closer to the bomb, showing
            // that it pulls bodies toward itself.
            Assert.True(Vector3.Distance(player.transform.position, bomb.transform.position) < distance - 1f);

            Host.Run(2.5f);
            // At 3.6 after the kill the exit is not there yet; by 5.1 the Bazaar portal is up and
            // a single drop of one of two items has spawned.
            Assert.False(Game.Interactable("Leave Void Hive"));
            Host.Run(1.5f);
            Assert.True(Game.Interactable("Enter Bazaar"));
            PickupDropletController pickup = Object.FindObjectsOfType<PickupDropletController>().Single();
            Assert.Contains(pickup.pickupIndex.ToString(), new[] { "ShinyPearl", "VoidMegaCrabItem" });
            SceneDef next = Run.instance.nextStageScene;
            Game.Interactable("Leave Void Hive").GetComponent<SceneExitController>().Begin();
            // Leaving the hive moves the run on to the stage it had already queued as next.
            Assert.Same(next, Stage.instance.sceneDef);

            // Off the server the death state fires no bomb of its own.
            boss = Game.Spawn(Prefabs.SBarnacleSpawnCard, Vector3.zero);
            // NetworkServer.active is reset in the finally block, since later tests rely on server
            // mode.
            NetworkServer.active = false;
            try
            {
                Game.Machine(boss, "Body").SetNextState(new DeathState());
                Host.Step();
                Assert.IsType<DeathState>(Game.Machine(boss, "Body").state);
                Assert.Empty(Game.Spawned("SBarnacleBossDeathProjectile"));
            }
            finally
            {
                NetworkServer.active = true;
            }
        }

        [Fact]
        public void RewardsFollowTheStagesCleared()
        {
            Game.Load();
            // The boss and the infestor are spawned at 3 stages cleared; the second boss is
            // spawned after the count drops back to 0.
            Game.StartRun(1).stageClearCount = 3;
            CharacterBody boss = Game.Spawn(Prefabs.SBarnacleSpawnCard, Vector3.zero);
            CharacterBody infestor = Game.Spawn(Prefabs.InfestorSpawnCard, Vector3.zero);
            Run.instance.stageClearCount = 0;
            CharacterBody firstStageBoss = Game.Spawn(Prefabs.SBarnacleSpawnCard, Vector3.zero);
            // The rewards are read only after one Host.Step.
            Host.Step();

            DeathRewards rewards = boss.GetComponent<DeathRewards>();
            // At 3 stages cleared the boss gives 180 gold and 120 experience and its master holds
            // the same 180 as money; at 0 stages its gold is 60.
            Assert.Equal((180u, 120u, 180u), (rewards.goldReward, rewards.expReward, boss.master.money));
            rewards = infestor.GetComponent<DeathRewards>();
            Assert.Equal((22u, 20u, 22u), (rewards.goldReward, rewards.expReward, infestor.master.money));
            Assert.Equal(60u, firstStageBoss.GetComponent<DeathRewards>().goldReward);
        }

        [Fact]
        public void DirectorSpawnBuildsARequestByCardKind()
        {
            Game.Load();
            // Without a run, no request is built.
            Assert.Null(Utils.DirectorSpawn(Prefabs.portalIn, DirectorPlacementRule.PlacementMode.Direct, Vector3.zero));

            Game.StartRun(1);
            var position = new Vector3(1f, 2f, 3f);
            DirectorSpawnRequest interactable = Utils.DirectorSpawn(Prefabs.portalIn, DirectorPlacementRule.PlacementMode.Approximate, position, TeamIndex.Void, 5f, 50f, true);
            // For an interactable card, the placement mode, distances and position are kept, but
            // the team override and the team member limit flag are ignored even though they are
            // passed.
            Assert.Equal((DirectorPlacementRule.PlacementMode.Approximate, 5f, 50f, position), (interactable.placementRule.placementMode, interactable.placementRule.minDistance, interactable.placementRule.maxDistance, interactable.placementRule.position));
            Assert.Null(interactable.teamIndexOverride);
            Assert.False(interactable.ignoreTeamMemberLimit);

            DirectorSpawnRequest character = Utils.DirectorSpawn(Prefabs.InfestorSpawnCard, DirectorPlacementRule.PlacementMode.Direct, position, TeamIndex.Void, 5f, 50f, true);
            // For a character card, the distances are forced to 0 while the team override and the
            // limit flag are applied.
            Assert.Equal((0f, 0f, position), (character.placementRule.minDistance, character.placementRule.maxDistance, character.placementRule.position));
            Assert.Equal((TeamIndex.Void, true), (character.teamIndexOverride.Value, character.ignoreTeamMemberLimit));

            // A card that is neither an interactable nor a character card yields null.
            Assert.Null(Utils.DirectorSpawn(ScriptableObject.CreateInstance<SpawnCard>(), DirectorPlacementRule.PlacementMode.Direct, position));
        }

        [Fact]
        public void KillAllEnemiesSparesOtherTeams()
        {
            Game.Load();
            Game.StartRun(1);
            CharacterBody monster = Game.Spawn(Prefabs.InfestorSpawnCard, Vector3.zero);
            CharacterBody ally = Game.Spawn(Prefabs.InfestorSpawnCard, Vector3.zero, TeamIndex.Player);
            CharacterBody voidOne = Game.Spawn(Prefabs.InfestorSpawnCard, Vector3.zero, TeamIndex.Void);

            Utils.KillAllEnemies();

            Assert.False(monster.healthComponent.alive);
            // Only the Monster team body dies; the Player team ally, the Void team body and the
            // player survive.
            Assert.True(ally.healthComponent.alive && voidOne.healthComponent.alive && Game.Player(0).healthComponent.alive);
        }
    }
}
