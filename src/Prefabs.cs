/*
 * Builds the boss's content by cloning base-game and DLC assets, each loaded synchronously with
 * WaitForCompletion. It retunes the copies and keeps them in static fields that other code reads,
 * such as DeathState firing SBarnacleBossDeathProjectile. The steps depend on order: spawn cards
 * take MainPlugin's master prefabs, the encounter takes the boss spawn card, the portal cards take
 * the portal prefabs, and each ghosted projectile takes a ghost built just before it. Projectiles,
 * effects and the expansion are registered through ContentAddition. Spawn cards, the encounter,
 * portals, the charge effect and the drop table are only stored.
 */
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using R2API;
using RoR2.Projectile;
using ThreeEyedGames;
using RoR2.ExpansionManagement;

namespace SVoidBarnacle
{
    /// <summary>
    /// Static holder for the prefabs, spawn cards, expansion and drop table that CreatePrefabs
    /// builds; every field stays null until that method has run.
    /// </summary>
    internal class Prefabs
    {
        /// <summary>
        /// Clone of the gold titan boss encounter, set to spawn from SBarnacleSpawnCard and
        /// carrying a forced camera child.
        /// </summary>
        internal static GameObject SBarnacleBossEncounter;
        internal static GameObject SBarnacleBossDeathEffect;
        internal static GameObject SBarnacleBossPortalIn;
        internal static GameObject SBarnacleBossPortalOut;
        /// <summary>
        /// Fired by DeathState on the server when the boss dies; it shows
        /// SBarnacleBossDeathProjectileGhost in flight.
        /// </summary>
        internal static GameObject SBarnacleBossDeathProjectile;
        internal static GameObject SBarnacleBossDeathProjectileGhost;
        /// <summary>
        /// Slow, long-lived homing bomb cloned from the void jailer death bomb.
        /// </summary>
        internal static GameObject VoidTowerDeathProjectile;

        /// <summary>
        /// Cloned from the void barnacle bullet like the primary, but kept at its original scale
        /// and speed.
        /// </summary>
        internal static GameObject MiniBarnacleProjectile;

        internal static GameObject SBarnacleBossPrimaryProjectile;
        internal static GameObject SBarnacleBossPrimaryProjectileGhost;
        internal static GameObject SBarnacleBossPrimaryMuzzleEffect;
        internal static GameObject SBarnacleBossPrimaryChargeEffect;

        internal static GameObject SBarnacleBossAcidPoolProjectile;

        internal static GameObject SBarnacleBossOrbEffect;
        internal static GameObject SBarnacleBossSpawnEffect;

        /// <summary>
        /// Copies of the gold shores portal spawn card, each pointing at one of the two portal
        /// prefabs.
        /// </summary>
        internal static InteractableSpawnCard portalIn;
        internal static InteractableSpawnCard portalOut;

        /// <summary>
        /// Copies of the gold titan character spawn card whose prefab is swapped for a master held
        /// by MainPlugin.
        /// </summary>
        internal static SpawnCard SBarnacleSpawnCard;
        internal static SpawnCard VoidTowerSpawnCard;
        internal static SpawnCard MiniBarnacleSpawnCard;
        internal static SpawnCard InfestorSpawnCard;

        internal static RoR2.ExpansionManagement.ExpansionDef expansionDef;

        /// <summary>
        /// Copy of the gold titan boss drop table, stored without changes.
        /// </summary>
        internal static ExplicitPickupDropTable dropTable;

        /// <summary>
        /// Needs MainPlugin's master prefabs and config entries to be ready before it runs; calling
        /// it again clones and registers every asset a second time.
        /// </summary>
        internal static void CreatePrefabs()
        {
            // The English text for the description token is added here, before the expansion def
            // refers to that token.
            LanguageAPI.Add("SVOIDBARNACLE_EXPANSION_DESCRIPTION", "Enables the Void Hive portal spawn.");

            expansionDef = ScriptableObject.CreateInstance<ExpansionDef>();
            expansionDef.name = "SBarnacleExpansionDef";
            expansionDef.nameToken = "SUPERBARNACLE_NAME";
            expansionDef.descriptionToken = "SVOIDBARNACLE_EXPANSION_DESCRIPTION";
            // The enabled icon is the void barnacle body texture turned into a sprite by
            // Utils.CreateSpriteFromTexture; the disabled icon is the game's legacy unlock icon.
            expansionDef.iconSprite = Utils.CreateSpriteFromTexture(Addressables.LoadAssetAsync<Texture2D>("RoR2/DLC1/VoidBarnacle/VoidBarnacleBody.png").WaitForCompletion());
            expansionDef.disabledIconSprite = LegacyResourcesAPI.Load<Sprite>("textures/miscicons/texunlockicon");
            ContentAddition.AddExpansionDef(expansionDef);

            //Spawn cards
            SBarnacleSpawnCard = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<SpawnCard>("RoR2/Base/Titan/cscTitanGold.asset").WaitForCompletion());
            // Each card is its own Instantiate copy of the gold titan card, so renaming it or
            // swapping its prefab leaves the shared asset and the other cards untouched.
            SBarnacleSpawnCard.name = "SBarnacleSpawnCard";
            // MainPlugin.master must already exist when this runs, or this card's prefab is null.
            SBarnacleSpawnCard.prefab = MainPlugin.master;

            VoidTowerSpawnCard = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<SpawnCard>("RoR2/Base/Titan/cscTitanGold.asset").WaitForCompletion());
            VoidTowerSpawnCard.name = "VoidTowerSpawnCard";
            VoidTowerSpawnCard.prefab = MainPlugin.towermaster;
            // The tower, mini barnacle and infestor cards set sendOverNetwork; the boss card keeps
            // whatever value it copied from the titan card.
            VoidTowerSpawnCard.sendOverNetwork = true;

            MiniBarnacleSpawnCard = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<SpawnCard>("RoR2/Base/Titan/cscTitanGold.asset").WaitForCompletion());
            MiniBarnacleSpawnCard.name = "MiniBarnacleSpawnCard";
            MiniBarnacleSpawnCard.prefab = MainPlugin.minimaster;
            MiniBarnacleSpawnCard.sendOverNetwork = true;

            InfestorSpawnCard = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<SpawnCard>("RoR2/Base/Titan/cscTitanGold.asset").WaitForCompletion());
            InfestorSpawnCard.name = "InfestorSpawnCard";
            InfestorSpawnCard.prefab = MainPlugin.infestormaster;
            InfestorSpawnCard.sendOverNetwork = true;

            //SBarnacleBossEncounter
            SBarnacleBossEncounter = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/goldshores/TitanGoldBossEncounter.prefab").WaitForCompletion(), "SBarnacleBossEncounter");
            // The clone keeps the titan encounter's CombatSquad, BossGroup and
            // ScriptedCombatEncounter, which are renamed and repointed below.
            CombatSquad portalCombatSquad = SBarnacleBossEncounter.GetComponent<CombatSquad>();
            portalCombatSquad.name = "SVoidBarnacleSquad";

            BossGroup bossGroup = SBarnacleBossEncounter.GetComponent<BossGroup>();
            // The boss bar name and subtitle are plain strings, not language tokens.
            bossGroup.bestObservedName = "Super Void Barnacle";
            bossGroup.bestObservedSubtitle = "Mother of all Parasites";

            ScriptedCombatEncounter encounter = SBarnacleBossEncounter.GetComponent<ScriptedCombatEncounter>();
            encounter.spawnOnStart = true;
            // Only the first spawn entry is replaced; any other entries from the titan encounter
            // are kept as they are.
            encounter.spawns[0].spawnCard = SBarnacleSpawnCard;

            //Camera prefab
            GameObject cameraObject = new GameObject("ForcedCamera");
            // The camera sits 110 units up and 125 back from the encounter root and is pitched 30
            // degrees downward.
            cameraObject.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
            cameraObject.transform.SetParent(SBarnacleBossEncounter.transform);
            cameraObject.transform.localPosition = new Vector3(0, 110, -125);
            ForcedCamera forcedCamera = cameraObject.AddComponent<ForcedCamera>();
            // While active, the forced camera hides the HUD and blocks free look, blending in and
            // out over one second each.
            forcedCamera.allowUserHud = false;
            forcedCamera.allowUserLook = false;
            forcedCamera.entryLerpDuration = 1f;
            forcedCamera.exitLerpDuration = 1f;
            forcedCamera.fovOverride = -1f;
            DestroyOnTimer destroyOnTimer = cameraObject.AddComponent<DestroyOnTimer>();
            // The camera object is destroyed after 5.2 seconds, which ends the forced view.
            destroyOnTimer.duration = 5.2f;


            //SBarnacleBoss death
            SBarnacleBossDeathEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidRaidCrab/VoidRaidCrabDeathPending.prefab").WaitForCompletion(), "SBarnacleBossDeathEffect", false);
            // Cloned without network registration (third argument false); it plays the void raid
            // death sound when spawned as an effect.
            SBarnacleBossDeathEffect.GetComponent<RoR2.EffectComponent>().soundName = "Play_voidRaid_death";
            ContentAddition.AddEffect(SBarnacleBossDeathEffect);

            //SBarnacleBossPortalIn
            SBarnacleBossPortalIn = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/PortalGoldshores/PortalGoldshores.prefab").WaitForCompletion(), "SBarnacleBossPortalIn");
            // Pink-magenta light (RGB 1, 0.224, 0.663), the same colour the out portal uses.
            SBarnacleBossPortalIn.GetComponentInChildren<Light>().color = new Color(1, 0.22353f, 0.66275f);
            // These strings sit where tokens usually go, and LanguageAPI does not register them in
            // this method.
            SBarnacleBossPortalIn.GetComponent<GenericInteraction>().contextToken = "Enter Void Hive";
            SBarnacleBossPortalIn.GetComponent<GenericDisplayNameProvider>().displayToken = "Void Hive Portal";

            SceneExitController goldshoresPortalSceneExitController = SBarnacleBossPortalIn.GetComponent<SceneExitController>();
            // With the run's next stage turned off, the exit uses destinationScene, the itmoon
            // scene.
            goldshoresPortalSceneExitController.useRunNextStageScene = false;
            goldshoresPortalSceneExitController.destinationScene = Addressables.LoadAssetAsync<SceneDef>("RoR2/DLC1/itmoon/itmoon.asset").WaitForCompletion();

            // Restyles child renderers by object name: 'Donut' gets the void clover ring material,
            // and 'Quad' is scaled to 10 and gets the corrupted lightning material. Renderers with
            // other names keep what they had.
            MeshRenderer[] portalInRenderers = SBarnacleBossPortalIn.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < portalInRenderers.Length; i++)
            {
                if (portalInRenderers[i].gameObject)
                {
                    if (portalInRenderers[i].gameObject.name == "Donut")
                    {
                        portalInRenderers[i].material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/CloverVoid/matCloverVoidRing.mat").WaitForCompletion();
                    }

                    if (portalInRenderers[i].gameObject.name == "Quad")
                    {
                        portalInRenderers[i].gameObject.transform.localScale = Vector3.one * 10f;
                        portalInRenderers[i].material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/VoidSurvivor/matVoidSurvivorLightningCorrupted.mat").WaitForCompletion();
                    }
                }
            }

            //SBarnacleBossPortalOut
            SBarnacleBossPortalOut = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/PortalGoldshores/PortalGoldshores.prefab").WaitForCompletion(), "SBarnacleBossPortalOut");
            SBarnacleBossPortalOut.GetComponentInChildren<Light>().color = new Color(1, 0.22353f, 0.66275f);
            // Only the context token changes; the display name provider keeps its cloned value.
            SBarnacleBossPortalOut.GetComponent<GenericInteraction>().contextToken = "Leave Void Hive";

            SceneExitController itmoonPortalSceneExitController = SBarnacleBossPortalOut.GetComponent<SceneExitController>();
            // The out portal sends players to the run's next stage instead of a fixed scene.
            itmoonPortalSceneExitController.useRunNextStageScene = true;

            // Same renderer restyling as the in portal, so both portals look alike.
            MeshRenderer[] portalOutRenderers = SBarnacleBossPortalOut.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < portalOutRenderers.Length; i++)
            {
                if (portalOutRenderers[i].gameObject)
                {
                    if (portalOutRenderers[i].gameObject.name == "Donut")
                    {
                        portalOutRenderers[i].material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/CloverVoid/matCloverVoidRing.mat").WaitForCompletion();
                    }

                    if (portalOutRenderers[i].gameObject.name == "Quad")
                    {
                        portalOutRenderers[i].gameObject.transform.localScale = Vector3.one * 10f;
                        portalOutRenderers[i].material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/VoidSurvivor/matVoidSurvivorLightningCorrupted.mat").WaitForCompletion();
                    }
                }
            }
            // Both interactable cards are copies of the gold shores portal card with only the
            // prefab swapped, so every other setting comes from that card.
            portalIn = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<InteractableSpawnCard>("RoR2/Base/PortalGoldshores/iscGoldshoresPortal.asset").WaitForCompletion());
            portalIn.prefab = SBarnacleBossPortalIn;

            portalOut = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<InteractableSpawnCard>("RoR2/Base/PortalGoldshores/iscGoldshoresPortal.asset").WaitForCompletion());
            portalOut.prefab = SBarnacleBossPortalOut;

            //SBarnacleBossDeathProjectile stuff
            SBarnacleBossDeathProjectileGhost = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidMegaCrab/VoidMegaCrabDeathBombGhost.prefab").WaitForCompletion(), "SBarnacleBossDeathProjectileGhost");
            // The ghost gets a NetworkIdentity and is scaled 80 times, the same figure as the
            // blast radius set below.
            SBarnacleBossDeathProjectileGhost.AddComponent<NetworkIdentity>();
            SBarnacleBossDeathProjectileGhost.transform.localScale = Vector3.one * 80f;

            SBarnacleBossDeathProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidMegaCrab/VoidMegaCrabDeathBombProjectile.prefab").WaitForCompletion(), "SBarnacleBossDeathProjectile");
            SBarnacleBossDeathProjectile.GetComponent<ProjectileImpactExplosion>().blastRadius = 80f;
            ProjectileController deathProjectileController = SBarnacleBossDeathProjectile.GetComponent<ProjectileController>();
            // Without this the controller keeps the original crab bomb ghost, and the 80x visual
            // would never show.
            deathProjectileController.ghostPrefab = SBarnacleBossDeathProjectileGhost;
            SBarnacleBossDeathProjectile.AddComponent<PullNearbyButBetter>();
            // Registered so DeathState can fire it through ProjectileManager.
            ContentAddition.AddProjectile(SBarnacleBossDeathProjectile);

            //SBarnacleBossTowerDeath stuff
            VoidTowerDeathProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidJailer/VoidJailerDeathBombProjectile.prefab").WaitForCompletion(), "VoidTowerDeathProjectile");
            ProjectileSimple towerProjectileSimple = VoidTowerDeathProjectile.GetComponent<ProjectileSimple>();
            // At 16 units per second and a 7 second lifetime, its straight-line reach is 16 × 7 =
            // 112 units before the lifetime runs out.
            towerProjectileSimple.desiredForwardSpeed = 16f;
            var towerImpactExplosion = VoidTowerDeathProjectile.GetComponent<ProjectileImpactExplosion>();
            towerImpactExplosion.lifetime = 7f;
            // The sphere finder is replaced by a directional finder with range 999 and a look cone
            // of 180 that keeps its target once found. A rotation speed of 720 lets the steering
            // turn sharply toward it.
            UnityEngine.Object.Destroy(VoidTowerDeathProjectile.GetComponent<ProjectileSphereTargetFinder>());
            var targetFinder = VoidTowerDeathProjectile.AddComponent<ProjectileDirectionalTargetFinder>();
            targetFinder.lookRange = 999;
            targetFinder.allowTargetLoss = false;
            targetFinder.lookCone = 180;
            var towerSteerTowardTarget = VoidTowerDeathProjectile.GetComponent<ProjectileSteerTowardTarget>();
            towerSteerTowardTarget.rotationSpeed = 720f;
            ContentAddition.AddProjectile(VoidTowerDeathProjectile);

            // Instantiate makes a copy, so later edits to dropTable leave the titan's own table
            // unchanged.
            dropTable = ScriptableObject.Instantiate(Addressables.LoadAssetAsync<ExplicitPickupDropTable>("RoR2/Base/Titan/dtBossTitanGold.asset").WaitForCompletion());
            //SBarnacleBossPrimaryProjectile
            SBarnacleBossPrimaryProjectileGhost = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleBulletGhost.prefab").WaitForCompletion(), "SBarnacleBossPrimaryProjectileGhost");
            // The ghost gets a NetworkIdentity and a scale of 40, while the projectile itself is
            // scaled 23 below.
            SBarnacleBossPrimaryProjectileGhost.AddComponent<NetworkIdentity>();
            SBarnacleBossPrimaryProjectileGhost.transform.localScale = Vector3.one * 40f;

            SBarnacleBossPrimaryProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleBullet.prefab").WaitForCompletion(), "SBarnacleBossPrimaryProjectile");
            // The impact explosion and sphere collider are removed, so hits come from the overlap
            // component added below instead.
            UnityEngine.Object.Destroy(SBarnacleBossPrimaryProjectile.GetComponent<ProjectileImpactExplosion>());
            UnityEngine.Object.Destroy(SBarnacleBossPrimaryProjectile.GetComponent<SphereCollider>());
            SBarnacleBossPrimaryProjectile.transform.localScale = Vector3.one * 23f;
            SBarnacleBossPrimaryProjectile.GetComponent<ProjectileController>().ghostPrefab = SBarnacleBossPrimaryProjectileGhost;
            var primaryProjectileSimple = SBarnacleBossPrimaryProjectile.GetComponent<ProjectileSimple>();
            // Both values are read from MainPlugin config once here, so changing the config later
            // does not alter this prefab.
            primaryProjectileSimple.lifetime = MainPlugin.primaryDuration.Value;
            primaryProjectileSimple.desiredForwardSpeed = MainPlugin.primarySpeed.Value;
            // Overlap hits use damage and proc coefficient 1 and stop after one target, then play
            // the void barnacle impact explosion.
            var overlap = SBarnacleBossPrimaryProjectile.AddComponent<ProjectileOverlapDestroy>();
            overlap.damageCoefficient = 1;
            overlap.overlapProcCoefficient = 1;
            overlap.maximumOverlapTargets = 1;
            overlap.impactEffect = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleImpactExplosion.prefab").WaitForCompletion();
            var primaryTargetFinder = SBarnacleBossPrimaryProjectile.GetComponent<ProjectileDirectionalTargetFinder>();
            // The cloned directional target finder keeps its other settings; only its range
            // becomes 300.
            primaryTargetFinder.lookRange = 300;
            var primaryHitBoxGroup = SBarnacleBossPrimaryProjectile.GetComponent<HitBoxGroup>();
            // The HitBox is added on the root object, so it uses the root transform and its 23x
            // scale.
            HitBox primaryHitBox = SBarnacleBossPrimaryProjectile.AddComponent<HitBox>();
            // The group's array is replaced, so this new box is the only one it checks.
            primaryHitBoxGroup.hitBoxes = new[]
            {
                primaryHitBox
            };
            ContentAddition.AddProjectile(SBarnacleBossPrimaryProjectile);

            //Mini barnacle
            MiniBarnacleProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleBullet.prefab").WaitForCompletion(), "MiniBarnacleProjectile");
            // Same removal and overlap setup as the primary. It has no ghost swap and no scale,
            // speed or range changes, and its lifetime is fixed at 12 seconds.
            UnityEngine.Object.Destroy(MiniBarnacleProjectile.GetComponent<ProjectileImpactExplosion>());
            UnityEngine.Object.Destroy(MiniBarnacleProjectile.GetComponent<SphereCollider>());
            var miniOverlap = MiniBarnacleProjectile.AddComponent<ProjectileOverlapDestroy>();
            miniOverlap.damageCoefficient = 1;
            miniOverlap.overlapProcCoefficient = 1;
            miniOverlap.maximumOverlapTargets = 1;
            miniOverlap.impactEffect = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleImpactExplosion.prefab").WaitForCompletion();
            var miniHitBoxGroup = MiniBarnacleProjectile.GetComponent<HitBoxGroup>();
            HitBox miniHitBox = MiniBarnacleProjectile.AddComponent<HitBox>();
            miniHitBoxGroup.hitBoxes = new[]
            {
                miniHitBox
            };
            MiniBarnacleProjectile.GetComponent<ProjectileSimple>().lifetime = 12;
            ContentAddition.AddProjectile(MiniBarnacleProjectile);

            //SBarnacleBossPrimaryMuzzleEffect
            SBarnacleBossPrimaryMuzzleEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleMuzzleflash.prefab").WaitForCompletion(), "SBarnacleBossPrimaryMuzzleEffect", false);
            // The transform of every particle renderer in the flash is scaled 40, the same figure
            // as the primary ghost. Missing renderers or objects are skipped.
            ParticleSystemRenderer[] muzzleRenderers = SBarnacleBossPrimaryMuzzleEffect.GetComponentsInChildren<ParticleSystemRenderer>();
            for (int i = 0; i < muzzleRenderers.Length; i++)
            {
                if (muzzleRenderers[i] && muzzleRenderers[i].gameObject)
                {
                    muzzleRenderers[i].transform.localScale = Vector3.one * 40f;
                }
            }
            ContentAddition.AddEffect(SBarnacleBossPrimaryMuzzleEffect);

            //Charge effect
            SBarnacleBossPrimaryChargeEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleCharge.prefab").WaitForCompletion(), "SBarnacleBossPrimaryChargeEffect");
            // The charge effect gets a NetworkIdentity and a scale of 1, and it is not registered
            // with ContentAddition.
            SBarnacleBossPrimaryChargeEffect.AddComponent<NetworkIdentity>();
            SBarnacleBossPrimaryChargeEffect.transform.localScale = Vector3.one * 1f;



            //SBarnacleBossAcidPoolProjectile
            SBarnacleBossAcidPoolProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Beetle/BeetleQueenAcid.prefab").WaitForCompletion(), "SBarnacleBossAcidPoolProjectile");
            // The acid pool clone of the beetle queen acid is scaled 2.5 and rotated 270 degrees
            // about X.
            SBarnacleBossAcidPoolProjectile.transform.localScale = Vector3.one * 2.5f;
            SBarnacleBossAcidPoolProjectile.transform.localRotation = Quaternion.Euler(270f, 0f, 0f);

            // Passing true includes inactive children, and the loop activates every child. 'FX'
            // then gets identity local rotation and 'Sphere' gets the nullifier hard
            // area-indicator material.
            Transform[] acidPoolTransforms = SBarnacleBossAcidPoolProjectile.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < acidPoolTransforms.Length; i++)
            {
                acidPoolTransforms[i].gameObject.SetActive(true);
                if (acidPoolTransforms[i] && acidPoolTransforms[i].gameObject.name == "FX")
                {
                    acidPoolTransforms[i].localRotation = Quaternion.identity;
                }
                if (acidPoolTransforms[i] && acidPoolTransforms[i].gameObject.name == "Sphere")
                {
                    acidPoolTransforms[i].GetComponent<MeshRenderer>().material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Nullifier/matNullifierExplosionAreaIndicatorHard.mat").WaitForCompletion();
                }
            }
            // Because the loop activated every child, this lookup can also reach a decal that
            // started inactive.
            SBarnacleBossAcidPoolProjectile.GetComponentInChildren<Decal>().Material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/EliteVoid/matVoidInfestorDecal.mat").WaitForCompletion();
            ContentAddition.AddProjectile(SBarnacleBossAcidPoolProjectile);


            //SBarnacleBossOrbEffect
            SBarnacleBossOrbEffect = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/OrbEffects/DevilOrbEffect"), "SBarnacleBossOrbEffect");
            // Orb effect cloned from the legacy devil orb effect. It gets a NetworkIdentity, and
            // its particle renderer uses the void survivor vent core material.
            SBarnacleBossOrbEffect.AddComponent<NetworkIdentity>();
            SBarnacleBossOrbEffect.GetComponentInChildren<ParticleSystemRenderer>().material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/VoidSurvivor/matVoidSurvivorVentCoreBillboard.mat").WaitForCompletion();
            MeshFilter meshFilter = SBarnacleBossOrbEffect.GetComponentInChildren<MeshFilter>();
            // The mesh is taken from the first MeshFilter in the imp voidspike ghost. It is shown
            // at half scale with rotation cleared, and ObjectScaleCurve is removed so that
            // component no longer drives the mesh's scale.
            meshFilter.mesh = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/ImpBoss/ImpVoidspikeProjectileGhost.prefab").WaitForCompletion().GetComponentInChildren<MeshFilter>().mesh;
            meshFilter.transform.localScale = Vector3.one * 0.5f;
            meshFilter.transform.localRotation = Quaternion.identity;
            UnityEngine.Object.Destroy(meshFilter.gameObject.GetComponent<ObjectScaleCurve>());
            ContentAddition.AddEffect(SBarnacleBossOrbEffect);

            //SBarnacleBossSpawnEffect
            SBarnacleBossSpawnEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidJailer/VoidJailerSpawnEffect.prefab").WaitForCompletion(), "SBarnacleBossSpawnEffect", false);
            // Spawn effect cloned from the void jailer spawn effect without network registration
            // and scaled 50.
            SBarnacleBossSpawnEffect.transform.localScale = Vector3.one * 50f;
            ContentAddition.AddEffect(SBarnacleBossSpawnEffect);
        }
    }
}
