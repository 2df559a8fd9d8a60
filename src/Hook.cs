/*
 * Wires the plug-in into the game. On each stage start it either sets up the boss fight and music
 * on itmoon or, on the server, spawns the entry portal on a chosen stage. Each new boss body is
 * made immune. The void barnacle's charge and fire states are hooked so that, for the boss or a
 * minion's body only, the shared static effect, projectile and damage fields are swapped around
 * the original call and put back after it. Each call to Hooks adds every handler again.
 */
using EntityStates.VoidBarnacle.Weapon;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
    /// <summary>
    /// Subscribes the game events and state hooks that the Void Hive and the boss need.
    /// </summary>
    internal class Hook
    {
        internal static void Hooks()
        {
            Stage.onStageStartGlobal += Stage_onStageStartGlobal;
            CharacterBody.onBodyStartGlobal += CharacterBody_onBodyStartGlobal;
            On.EntityStates.VoidBarnacle.Weapon.ChargeFire.OnEnter += ChargeFire_OnEnter;
            On.EntityStates.VoidBarnacle.Weapon.Fire.OnEnter += Fire_OnEnter;
        }

        private static void Stage_onStageStartGlobal(Stage stage)
        {
            if (stage.sceneDef.cachedName == "itmoon")
            {
                if (NetworkServer.active)
                {
                    stage.gameObject.AddComponent<SVoidBarnacleBossFightController>();
                }
                if (!MainPlugin.disableMusic)
                {
                    MainPlugin.playingMusic = AkSoundEngine.PostEvent(MainPlugin.Play_SVB_BossMusic, stage.gameObject);
                }
                return;
            }
            // The portal comes on the configured stage of each loop of five stages.
            if (NetworkServer.active && stage.sceneDef.sceneType == SceneType.Stage && Run.instance.stageClearCount % 5 == MainPlugin.stageClearCount.Value && Utils.ExpansionsEnabled())
            {
                DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.portalIn, DirectorPlacementRule.PlacementMode.Random, Vector3.zero));
            }
        }

        private static void CharacterBody_onBodyStartGlobal(CharacterBody body)
        {
            // BossInvincibilityRemover strips this once no tower stands.
            if (NetworkServer.active && IsInstanceOf(body.gameObject, MainPlugin.characterPrefab))
            {
                body.AddBuff(RoR2Content.Buffs.Immune);
            }
        }

        private static void ChargeFire_OnEnter(On.EntityStates.VoidBarnacle.Weapon.ChargeFire.orig_OnEnter orig, ChargeFire self)
        {
            GameObject chargeEffect = ChargeFire.chargeVfxPrefab;
            if (IsInstanceOf(self.outer.gameObject, MainPlugin.characterPrefab))
            {
                ChargeFire.chargeVfxPrefab = Prefabs.SBarnacleBossPrimaryChargeEffect;
            }
            // ChargeFire.chargeVfxPrefab is static and shared by every barnacle, so it is swapped
            // only around the original OnEnter and then put back for ordinary barnacles.
            orig(self);
            ChargeFire.chargeVfxPrefab = chargeEffect;
        }

        private static void Fire_OnEnter(On.EntityStates.VoidBarnacle.Weapon.Fire.orig_OnEnter orig, Fire self)
        {
            GameObject projectile = Fire.projectilePrefab;
            GameObject muzzleEffect = Fire.muzzleflashEffectPrefab;
            float damageCoefficient = Fire.damageCoefficient;
            CharacterBody body = self.outer.GetComponent<CharacterBody>();
            if (IsInstanceOf(self.outer.gameObject, MainPlugin.characterPrefab))
            {
                Fire.projectilePrefab = Prefabs.SBarnacleBossPrimaryProjectile;
                Fire.muzzleflashEffectPrefab = Prefabs.SBarnacleBossPrimaryMuzzleEffect;
                Fire.damageCoefficient = MainPlugin.primaryDMG.Value;
            }
            else if (body && body.master && IsInstanceOf(body.master.gameObject, MainPlugin.minimaster))
            {
                Fire.projectilePrefab = Prefabs.MiniBarnacleProjectile;
            }
            orig(self);
            Fire.projectilePrefab = projectile;
            Fire.muzzleflashEffectPrefab = muzzleEffect;
            Fire.damageCoefficient = damageCoefficient;
        }

        // An object made from a prefab carries the prefab's name, followed by "(Clone)".
        private static bool IsInstanceOf(GameObject instance, GameObject prefab)
        {
            // The "(" keeps a longer name from matching: an instance named "XBody(Clone)" does not
            // count as made from a prefab named "X".
            return instance && prefab && instance.name.StartsWith(prefab.name + "(");
        }
    }
}
