// Stand-in for the game's asset catalog (what Addressables and LegacyResourcesAPI load): each game
// prefab that src/ loads is built with just the components and children that src/ and the
// stand-in look up on it; other assets are plain instances named after their key.
using System;
using System.Collections.Generic;
using System.IO;
using EntityStates;
using R2API.Utils;
using RoR2.CharacterAI;
using RoR2.Projectile;
using RoR2.Skills;
using ThreeEyedGames;
using UnityEngine;

namespace RoR2
{
    internal static class AssetCatalog
    {
        private static readonly Dictionary<string, object> assets = new Dictionary<string, object>();

        // The same key gives the same object.
        internal static object Load(string key, Type type)
        {
            if (!assets.TryGetValue(key, out object asset))
            {
                assets[key] = asset = Build(Path.GetFileNameWithoutExtension(key), type);
            }
            return asset;
        }

        private static GameObject Load(string key) => (GameObject)Load(key, typeof(GameObject));

        private static object Build(string name, Type type)
        {
            // Any key not listed here gives a fresh object named after the key's file name, where
            // Addressables fails to load a key the game does not have.
            switch (type == typeof(GameObject) || typeof(SpawnCard).IsAssignableFrom(type) ? name : "")
            {
                case "VoidBarnacleBody":
                    return Barnacle(name);
                case "VoidInfestorBody":
                    return Infestor(name);
                case "AcidLarvaBody":
                    return Body(name, 40f, 5f, true);
                case "CommandoBody":
                    return Player(name);
                case "VoidBarnacleMaster":
                    return Master(name, Load("RoR2/DLC1/VoidBarnacle/VoidBarnacleBody.prefab"), 60f);
                case "VoidInfestorMaster":
                    return Master(name, Load("RoR2/DLC1/EliteVoid/VoidInfestorBody.prefab"), 40f);
                case "AcidLarvaMaster":
                    return Master(name, Load("RoR2/DLC1/AcidLarva/AcidLarvaBody.prefab"), 0f);
                case "cscTitanGold":
                    return Card<CharacterSpawnCard>(name, null);
                case "cscAcidLarva":
                    return Card<CharacterSpawnCard>(name, Load("RoR2/DLC1/AcidLarva/AcidLarvaMaster.prefab"));
                case "iscGoldshoresPortal":
                    return Card<InteractableSpawnCard>(name, Load("RoR2/Base/PortalGoldshores/PortalGoldshores.prefab"));
                case "iscShopPortal":
                    return Card<InteractableSpawnCard>(name, Load("RoR2/Base/PortalShop/PortalShop.prefab"));
                case "iscTeleporter":
                    return Card<InteractableSpawnCard>(name, Load("RoR2/Base/Teleporters/Teleporter1.prefab"));
                case "PortalGoldshores":
                    return Portal(name, "Enter Gilded Coast", "goldshores");
                case "PortalShop":
                    return Portal(name, "Enter Bazaar", "bazaar");
                // The teleporter here is a GenericInteraction with a SceneExitController and no
                // charging, unlike the game's, which runs through TeleporterInteraction.
                case "Teleporter1":
                    return Portal(name, "Activate Teleporter", null);
                case "TitanGoldBossEncounter":
                    return Encounter(name);
                case "VoidBarnacleBullet":
                    return Bullet(name);
                case "VoidMegaCrabDeathBombProjectile":
                    return Bomb(name, 2f, 3f, 20f);
                case "VoidJailerDeathBombProjectile":
                    GameObject bomb = Bomb(name, 10f, 5f, 10f);
                    bomb.AddComponent<ProjectileTargetComponent>();
                    bomb.AddComponent<ProjectileSphereTargetFinder>().lookRange = 30f;
                    bomb.AddComponent<ProjectileSteerTowardTarget>();
                    return bomb;
                case "BeetleQueenAcid":
                    return Acid(name);
                case "VoidBarnacleMuzzleflash":
                    GameObject flash = Prefab(name);
                    Child(flash, "Flash", Vector3.zero).AddComponent<ParticleSystemRenderer>();
                    return flash;
                case "DevilOrbEffect":
                    GameObject orb = Prefab(name);
                    Child(orb, "Particles", Vector3.zero).AddComponent<ParticleSystemRenderer>();
                    GameObject mesh = Child(orb, "Mesh", Vector3.zero);
                    mesh.AddComponent<MeshFilter>();
                    mesh.AddComponent<ObjectScaleCurve>();
                    return orb;
                case "ImpVoidspikeProjectileGhost":
                    GameObject ghost = Prefab(name);
                    Child(ghost, "Mesh", Vector3.zero).AddComponent<MeshFilter>().mesh = new Mesh { name = "mdlImpVoidspike" };
                    return ghost;
                case "VoidRaidCrabDeathPending":
                    GameObject pending = Prefab(name);
                    pending.AddComponent<EffectComponent>();
                    return pending;
                case "MiniVoidRaidCrabBodyBase":
                    GameObject crab = Prefab(name);
                    GameObject crabModel = Child(crab, "mdlMiniVoidRaidCrab", Vector3.zero);
                    crabModel.AddComponent<PrintController>();
                    crab.AddComponent<ModelLocator>().modelTransform = crabModel.transform;
                    return crab;
            }
            if (type == typeof(GameObject))
            {
                return Prefab(name);
            }
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            if (asset is SceneDef scene)
            {
                scene.cachedName = name;
                scene.sceneType = name == "itmoon" || name == "bazaar" ? SceneType.Intermission : SceneType.Stage;
            }
            return asset;
        }

        // A prefab sits under the inactive holder, so no lifecycle runs on it.
        private static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.transform.SetParent(Host.PrefabHolder.transform, false);
            return prefab;
        }

        private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = localPosition;
            return child;
        }

        private static T Card<T>(string name, GameObject prefab) where T : SpawnCard, new()
        {
            return new T { name = name, prefab = prefab };
        }

        // A body with its stats, team, state machines "Body" and "Weapon", death, rewards, and a
        // model under "ModelBase" with one bullseye hurt box.
        private static GameObject Body(string name, float health, float damage, bool moves)
        {
            GameObject body = Prefab(name);
            CharacterBody characterBody = body.AddComponent<CharacterBody>();
            characterBody.baseNameToken = name.ToUpperInvariant() + "_NAME";
            characterBody.baseMaxHealth = health;
            characterBody.baseDamage = damage;
            HealthComponent healthComponent = body.AddComponent<HealthComponent>();
            body.AddComponent<TeamComponent>();
            body.AddComponent<InputBankTest>();
            body.AddComponent<SkillLocator>();
            Machine(body, "Body", typeof(GenericCharacterMain));
            Machine(body, "Weapon", typeof(Idle));
            body.AddComponent<CharacterDeathBehavior>();
            body.AddComponent<DeathRewards>();
            body.AddComponent<SetStateOnHurt>();
            if (moves)
            {
                body.AddComponent<CharacterMotor>();
                body.AddComponent<CharacterDirection>();
            }
            GameObject modelBase = Child(body, "ModelBase", Vector3.zero);
            GameObject model = Child(modelBase, "mdl" + name.Replace("Body", ""), Vector3.zero);
            ModelLocator locator = body.AddComponent<ModelLocator>();
            locator.modelBaseTransform = modelBase.transform;
            locator.modelTransform = model.transform;
            HurtBoxGroup group = model.AddComponent<HurtBoxGroup>();
            GameObject hurtBoxObject = Child(model, "HurtBox", Vector3.up);
            hurtBoxObject.transform.localScale = new Vector3(1f, 2f, 1f);
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = healthComponent;
            hurtBox.isBullseye = true;
            hurtBox.hurtBoxGroup = group;
            group.hurtBoxes = new[] { hurtBox };
            group.mainHurtBox = hurtBox;
            group.bullseyeCount = 1;
            model.AddComponent<ChildLocator>();
            return body;
        }

        private static void Machine(GameObject body, string customName, Type mainState)
        {
            EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
            machine.customName = customName;
            machine.initialStateType = machine.mainStateType = new SerializableEntityStateType(mainState);
        }

        private static GenericSkill Skill(GameObject body, Type state, string machine, float interval)
        {
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(state);
            skillDef.activationStateMachineName = machine;
            skillDef.baseRechargeInterval = interval;
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            family.variants = new[] { new SkillFamily.Variant { skillDef = skillDef } };
            GenericSkill skill = body.AddComponent<GenericSkill>();
            skill.SetFieldValue("_skillFamily", family);
            return skill;
        }

        private static GameObject Barnacle(string name)
        {
            GameObject body = Body(name, 300f, 6f, false);
            body.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(EntityStates.VoidBarnacle.DeathState));
            body.GetComponent<SkillLocator>().primary = Skill(body, typeof(EntityStates.VoidBarnacle.Weapon.ChargeFire), "Weapon", 3f);
            Transform model = body.GetComponent<ModelLocator>().modelTransform;
            model.GetComponent<ChildLocator>().transformPairs = new[]
            {
                new ChildLocator.NameTransformPair { name = "PortalOrigin", transform = Child(model.gameObject, "PortalOrigin", new Vector3(0f, 0.5f, 0f)).transform },
                new ChildLocator.NameTransformPair { name = "MuzzleMouth", transform = Child(model.gameObject, "MuzzleMouth", new Vector3(0f, 1f, 0.2f)).transform }
            };
            return body;
        }

        private static GameObject Infestor(string name)
        {
            GameObject body = Body(name, 60f, 8f, true);
            body.GetComponent<SkillLocator>().primary = Skill(body, typeof(EntityStates.VoidInfestor.Infest), "Body", 5f);
            Transform model = body.GetComponent<ModelLocator>().modelTransform;
            HitBoxGroup group = model.gameObject.AddComponent<HitBoxGroup>();
            GameObject box = Child(model.gameObject, "InfestHitBox", Vector3.up);
            box.transform.localScale = Vector3.one * 3f;
            group.groupName = "Infest";
            group.hitBoxes = new[] { box.AddComponent<HitBox>() };
            return body;
        }

        private static GameObject Player(string name)
        {
            GameObject body = Body(name, 2000f, 12f, true);
            body.GetComponent<CharacterBody>().baseRegen = 10f;
            CharacterModel model = body.GetComponent<ModelLocator>().modelTransform.gameObject.AddComponent<CharacterModel>();
            model.baseRendererInfos = new[] { new CharacterModel.RendererInfo { defaultMaterial = new Material { name = "matCommando" } } };
            return body;
        }

        private static GameObject Master(string name, GameObject bodyPrefab, float range)
        {
            GameObject master = Prefab(name);
            master.AddComponent<CharacterMaster>().bodyPrefab = bodyPrefab;
            master.AddComponent<BaseAI>();
            if (range > 0f)
            {
                AISkillDriver driver = master.AddComponent<AISkillDriver>();
                driver.customName = "Primary";
                driver.skillSlot = SkillSlot.Primary;
                driver.requireSkillReady = true;
                driver.maxDistance = range;
            }
            return master;
        }

        private static GameObject Portal(string name, string contextToken, string destination)
        {
            GameObject portal = Prefab(name);
            portal.AddComponent<GenericInteraction>().contextToken = contextToken;
            portal.AddComponent<GenericDisplayNameProvider>().displayToken = name.ToUpperInvariant() + "_NAME";
            SceneExitController exit = portal.AddComponent<SceneExitController>();
            exit.useRunNextStageScene = destination == null;
            exit.destinationScene = destination == null ? null : (SceneDef)Load($"RoR2/Base/{destination}/{destination}.asset", typeof(SceneDef));
            Child(portal, "PortalLight", Vector3.up).AddComponent<Light>();
            Child(portal, "Donut", Vector3.zero).AddComponent<MeshRenderer>();
            Child(portal, "Quad", Vector3.zero).AddComponent<MeshRenderer>();
            return portal;
        }

        private static GameObject Encounter(string name)
        {
            GameObject encounter = Prefab(name);
            encounter.AddComponent<CombatSquad>();
            encounter.AddComponent<BossGroup>();
            encounter.AddComponent<ScriptedCombatEncounter>().spawns = new[]
            {
                new ScriptedCombatEncounter.SpawnInfo { spawnCard = (SpawnCard)Load("RoR2/Base/Titan/cscTitanGold.asset", typeof(SpawnCard)) }
            };
            return encounter;
        }

        private static GameObject Projectile(string name, float speed, float lifetime)
        {
            GameObject projectile = Prefab(name);
            projectile.AddComponent<ProjectileController>();
            projectile.AddComponent<ProjectileDamage>();
            ProjectileSimple simple = projectile.AddComponent<ProjectileSimple>();
            simple.desiredForwardSpeed = speed;
            simple.lifetime = lifetime;
            return projectile;
        }

        private static GameObject Bomb(string name, float speed, float fuse, float radius)
        {
            GameObject bomb = Projectile(name, speed, 10f);
            ProjectileImpactExplosion explosion = bomb.AddComponent<ProjectileImpactExplosion>();
            explosion.lifetime = fuse;
            explosion.blastRadius = radius;
            return bomb;
        }

        private static GameObject Bullet(string name)
        {
            GameObject bullet = Bomb(name, 30f, 5f, 3f);
            bullet.AddComponent<SphereCollider>();
            bullet.AddComponent<ProjectileTargetComponent>();
            bullet.AddComponent<ProjectileDirectionalTargetFinder>().lookRange = 60f;
            bullet.AddComponent<ProjectileSteerTowardTarget>();
            bullet.AddComponent<HitBoxGroup>();
            return bullet;
        }

        private static GameObject Acid(string name)
        {
            GameObject acid = Prefab(name);
            acid.AddComponent<ProjectileController>();
            acid.AddComponent<ProjectileDamage>();
            acid.AddComponent<DestroyOnTimer>().duration = 8f;
            GameObject fx = Child(acid, "FX", Vector3.zero);
            fx.SetActive(false);
            Child(fx, "Sphere", Vector3.zero).AddComponent<MeshRenderer>();
            Child(fx, "Decal", Vector3.zero).AddComponent<Decal>();
            return acid;
        }
    }
}
