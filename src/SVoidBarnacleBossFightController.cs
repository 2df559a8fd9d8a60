/*
 * Runs a scripted boss arena. It clears normal director spawning, waits 12 s, spawns the encounter
 * and eight towers, and keeps adding mini barnacles on a configured delay while any objective
 * provider exists. When a boss group starts, one extra wave spawns. When a boss group is defeated,
 * remaining enemies are killed, and 4 s later portals and one reward per player appear. Two
 * timers, the encounter reference and the defeated and rewarded flags carry the fight between
 * phases in FixedUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Networking;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
	internal class SVoidBarnacleBossFightController : NetworkBehaviour
	{
		/// <summary>
		/// True while any GenericObjectiveProvider is tracked, such as those
		/// VoidTowerMissionManager adds; it gates the timed barnacle waves.
		/// </summary>
		private bool HasTower
		{
			get
			{
				return InstanceTracker.Any<GenericObjectiveProvider>();
			}
		}

		/// <summary>
		/// Fills 24 fixed points, at heights 39 and 80 for each of 12 positions. SpawnBarnacles
		/// picks from this list, so Start must run first or it would index an empty list.
		/// </summary>
		private void AddSpawnPositions()
		{
			barnacleSpawnPosition.Add(new Vector3(100f, 39f, 140f));
			barnacleSpawnPosition.Add(new Vector3(100f, 80f, 140f));
			barnacleSpawnPosition.Add(new Vector3(123f, 39f, 123f));
			barnacleSpawnPosition.Add(new Vector3(123f, 80f, 123f));
			barnacleSpawnPosition.Add(new Vector3(141f, 39f, 106f));
			barnacleSpawnPosition.Add(new Vector3(141f, 80f, 106f));
			barnacleSpawnPosition.Add(new Vector3(139f, 39f, -103f));
			barnacleSpawnPosition.Add(new Vector3(139f, 80f, -103f));
			barnacleSpawnPosition.Add(new Vector3(123f, 39f, -123f));
			barnacleSpawnPosition.Add(new Vector3(123f, 80f, -123f));
			barnacleSpawnPosition.Add(new Vector3(104f, 39f, -140f));
			barnacleSpawnPosition.Add(new Vector3(104f, 80f, -140f));
			barnacleSpawnPosition.Add(new Vector3(-107f, 39f, -138f));
			barnacleSpawnPosition.Add(new Vector3(-107f, 80f, -138f));
			barnacleSpawnPosition.Add(new Vector3(-121f, 39f, -125f));
			barnacleSpawnPosition.Add(new Vector3(-121f, 80f, -125f));
			barnacleSpawnPosition.Add(new Vector3(-141f, 39f, -108f));
			barnacleSpawnPosition.Add(new Vector3(-141f, 80f, -108f));
			barnacleSpawnPosition.Add(new Vector3(-140f, 39f, 107f));
			barnacleSpawnPosition.Add(new Vector3(-140f, 80f, 107f));
			barnacleSpawnPosition.Add(new Vector3(-125f, 39f, 120f));
			barnacleSpawnPosition.Add(new Vector3(-125f, 80f, 120f));
			barnacleSpawnPosition.Add(new Vector3(-107f, 39f, 138f));
			barnacleSpawnPosition.Add(new Vector3(-107f, 80f, 138f));
		}

		/// <summary>
		/// Server only. Spawns the shop portal at the centre and the exit portal beside it, then one
		/// item per participating player.
		/// </summary>
		private void SpawnPickups()
		{
			if (Stage.instance && Stage.instance.sceneDef && Stage.instance.sceneDef.mainTrack != mainTrack)
			{
			}
			if (NetworkServer.active)
			{
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Addressables.LoadAssetAsync<InteractableSpawnCard>("RoR2/Base/PortalShop/iscShopPortal.asset").WaitForCompletion(), DirectorPlacementRule.PlacementMode.Direct, new Vector3(0f, 6f, 0f), TeamIndex.Monster, 0f, float.PositiveInfinity, false));
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.portalOut, DirectorPlacementRule.PlacementMode.Direct, new Vector3(0f, 6f, 20f), TeamIndex.Monster, 0f, float.PositiveInfinity, false));
				// One reward per participating player, e.g. four players get four droplets.
				for (int i = 0; i < Run.instance.participatingPlayerCount; i++)
				{
					PickupIndex pickupIndex = PickupIndex.none;
					// An int Range excludes its upper bound, so the roll is 0 (ShinyPearl) or 1
					// (VoidMegaCrabItem), each half the time.
					int itemRoll = UnityEngine.Random.Range(0, 2);
					if (itemRoll != 0)
					{
						if (itemRoll == 1)
						{
							pickupIndex = PickupCatalog.FindPickupIndex(DLC1Content.Items.VoidMegaCrabItem.itemIndex);
						}
					}
					else
					{
						pickupIndex = PickupCatalog.FindPickupIndex(RoR2Content.Items.ShinyPearl.itemIndex);
					}
					Vector3 direction = Vector3.one;
					// Picks one of four horizontal directions; the speed roll below yields 120 to
					// 339.
					int directionRoll = UnityEngine.Random.Range(0, 4);
					switch (directionRoll)
					{
					case 0:
						direction = Vector3.forward;
						break;
					case 1:
						direction = Vector3.back;
						break;
					case 2:
						direction = Vector3.right;
						break;
					case 3:
						direction = Vector3.left;
						break;
					}
					PickupDropletController.CreatePickupDroplet(pickupIndex, new Vector3(0f, 5f, 0f), direction * UnityEngine.Random.Range(120, 340));
				}
			}
		}

		/// <summary>
		/// This is a static event, so any boss group's defeat lands here. Setting bossDefeated
		/// stops the spawn timer and starts the 4 s reward timer.
		/// </summary>
		private void BossGroup_onBossGroupDefeatedServer(BossGroup obj)
		{
			Utils.KillAllEnemies();
			bossDefeated = true;
		}

		/// <summary>
		/// Spawns one wave when a boss group starts, on top of the timed waves.
		/// </summary>
		private void BossGroup_onBossGroupStartServer(BossGroup obj)
		{
			SpawnBarnacles();
			if (Stage.instance && Stage.instance.sceneDef && Stage.instance.sceneDef.mainTrack != bossTrack)
			{
			}
		}

		private void Start()
		{
			AddSpawnPositions();
		}

		/// <summary>
		/// For each participating player, passes Utils.Repeat the configured count and a delegate
		/// that spawns at a random stored position. Positions are drawn independently, so several
		/// barnacles can share a spot.
		/// </summary>
		private void SpawnBarnacles()
		{
			for (int i = 0; i < Run.instance.participatingPlayerCount; i++)
			{
				Utils.Repeat(MainPlugin.miniSpawnCount.Value, delegate()
				{
					DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(barnacleSpawnCard, DirectorPlacementRule.PlacementMode.Direct, barnacleSpawnPosition.ElementAt(UnityEngine.Random.Range(0, barnacleSpawnPosition.Count)), TeamIndex.Monster, 0f, float.PositiveInfinity, false));
				});
			}
		}

		private void FixedUpdate()
		{
			if (!bossDefeated)
			{
				spawnstopwatch += Time.fixedDeltaTime;
			}
			else
			{
				stopwatch += Time.fixedDeltaTime;
				// rewarded makes SpawnPickups run only on the first tick at which stopwatch
				// reaches 4 s.
				if (stopwatch >= 4f && !rewarded)
				{
					rewarded = true;
					SpawnPickups();
				}
			}
			// The check on encounter makes this block run once, even though spawnstopwatch is
			// later reset below 12.
			if (spawnstopwatch >= 12f && !encounter)
			{
				encounter = UnityEngine.Object.Instantiate<GameObject>(Prefabs.SBarnacleBossEncounter, new Vector3(0f, -13f, 0f), Quaternion.identity);
				EffectData effectData = new EffectData();
				effectData.origin = new Vector3(0f, 5.5f, 0f);
				effectData.scale = 50f;
				EffectManager.SpawnEffect(Prefabs.SBarnacleBossSpawnEffect, effectData, true);
				// Instantiate alone is local; NetworkServer.Spawn replicates the encounter to
				// clients.
				NetworkServer.Spawn(encounter);
				// Eight towers from VoidTowerSpawnCard are placed at y 8, the height TowerSetup
				// also forces.
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.VoidTowerSpawnCard, DirectorPlacementRule.PlacementMode.Direct, new Vector3(-164.3086f, 8f, -68.93936f), TeamIndex.Monster, 0f, 0f, true));
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.VoidTowerSpawnCard, DirectorPlacementRule.PlacementMode.Direct, new Vector3(-166.464f, 8f, 67.71113f), TeamIndex.Monster, 0f, 0f, true));
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.VoidTowerSpawnCard, DirectorPlacementRule.PlacementMode.Direct, new Vector3(-67.79016f, 8f, 165.5706f), TeamIndex.Monster, 0f, 0f, true));
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.VoidTowerSpawnCard, DirectorPlacementRule.PlacementMode.Direct, new Vector3(67.8661f, 8f, 165.1483f), TeamIndex.Monster, 0f, 0f, true));
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.VoidTowerSpawnCard, DirectorPlacementRule.PlacementMode.Direct, new Vector3(165.2956f, 8f, 71.27622f), TeamIndex.Monster, 0f, 0f, true));
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.VoidTowerSpawnCard, DirectorPlacementRule.PlacementMode.Direct, new Vector3(166.9482f, 8f, -63.8261f), TeamIndex.Monster, 0f, 0f, true));
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.VoidTowerSpawnCard, DirectorPlacementRule.PlacementMode.Direct, new Vector3(68.69984f, 8f, -164.5163f), TeamIndex.Monster, 0f, 0f, true));
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.VoidTowerSpawnCard, DirectorPlacementRule.PlacementMode.Direct, new Vector3(-70.0274f, 8f, -162.207f), TeamIndex.Monster, 0f, 0f, true));
			}
			// With spawnDelay 30, the first wave comes 30 s after the controller starts and the
			// timer restarts from 0, so waves repeat every 30 s while a tower stands and the boss
			// lives.
			if (HasTower && spawnstopwatch >= spawnDelay && !bossDefeated)
			{
				spawnstopwatch = 0f;
				SpawnBarnacles();
			}
		}

		/// <summary>
		/// Static events hold their handlers until removed, so OnDisable must mirror these
		/// subscriptions.
		/// </summary>
		private void OnEnable()
		{
			BossGroup.onBossGroupDefeatedServer += BossGroup_onBossGroupDefeatedServer;
			BossGroup.onBossGroupStartServer += BossGroup_onBossGroupStartServer;
			SceneDirector.onPrePopulateSceneServer += SceneDirector_onPrePopulateSceneServer;
		}

		/// <summary>
		/// Before the scene populates, drops the teleporter card and zeroes monster and
		/// interactable credits.
		/// </summary>
		private void SceneDirector_onPrePopulateSceneServer(SceneDirector scene)
		{
			scene.teleporterSpawnCard = null;
			scene.monsterCredit = 0;
			scene.interactableCredit = 0;
			if (DirectorCore.instance)
			{
				CombatDirector[] components = DirectorCore.instance.gameObject.GetComponents<CombatDirector>();
				for (int i = 0; i < components.Length; i++)
				{
					if (components[i])
					{
						// DestroyImmediate removes the combat directors now rather than at frame
						// end.
						UnityEngine.Object.DestroyImmediate(components[i]);
					}
				}
			}
		}

		private void OnDisable()
		{
			BossGroup.onBossGroupDefeatedServer -= BossGroup_onBossGroupDefeatedServer;
			BossGroup.onBossGroupStartServer -= BossGroup_onBossGroupStartServer;
			SceneDirector.onPrePopulateSceneServer -= SceneDirector_onPrePopulateSceneServer;
		}

		/// <summary>
		/// Read from config once, when the component is constructed.
		/// </summary>
		private float spawnDelay = MainPlugin.miniSpawnDelay.Value;

		private GameObject encounter;

		private float stopwatch;

		private float spawnstopwatch;

		private bool bossDefeated;

		private bool rewarded;

		private static MusicTrackDef mainTrack = null;

		private static MusicTrackDef bossTrack = null;

		private uint music;

		private Dictionary<string, GameObject> towerDict = new Dictionary<string, GameObject>();

		/// <summary>
		/// The static initializer captures Prefabs.MiniBarnacleSpawnCard once, when this type is
		/// first used.
		/// </summary>
		private static SpawnCard barnacleSpawnCard = Prefabs.MiniBarnacleSpawnCard;

		private List<Vector3> barnacleSpawnPosition = new List<Vector3>();
	}
}
