/*
 * Secondary skill state that plays a fire animation on entry and returns to the main state after
 * an attack-speed-scaled delay. On the server only, it plays a muzzle flash and fires one orb from
 * the mouth muzzle at each result of a search for opponents within 300 units, nearest first. Each
 * orb does not aim at the enemy's own hurt box. It aims at a new placeholder object that holds a
 * lone HurtBox with no health component, placed where the target's body stood at firing time.
 */
using EntityStates;
using R2API.Networking;
using RoR2;
using RoR2.Orbs;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
    class Secondary : BaseSkillState
    {
        private float duration;
        private float baseDuration = 0.6f;

        /// <summary>
        /// Read once, when the state object is built, from the plugin's config entry.
        /// </summary>
        private float orbSpeed = MainPlugin.secondarySpeed.Value;

        private ChildLocator childLocator;

        public override void OnEnter()
        {
            base.OnEnter();
            // Shorter at higher attack speed: 0.6 s at attack speed 1, 0.3 s at attack speed 2.
            this.duration = baseDuration / attackSpeedStat;
            this.childLocator = GetModelChildLocator();

            this.PlayAnimation("Gesture", "Fire", "firePlaybackRate", duration);
            FireOrbs();
        }

        private void FireOrbs()
        {
            // Clients return here, so only the server creates orbs and calls the muzzle flash.
            if (!NetworkServer.active)
                return;

            var mouthMuzzle = childLocator.FindChild("MuzzleMouth");

            var search = new BullseyeSearch();
            search.searchOrigin = mouthMuzzle.position;
            search.searchDirection = mouthMuzzle.forward;
            search.maxDistanceFilter = 300;
            search.teamMaskFilter = TeamMask.allButNeutral;
            // All non-neutral teams are chosen first and the caster's own team is then removed, so
            // only opponents are found.
            search.teamMaskFilter.RemoveTeam(TeamComponent.GetObjectTeam(gameObject));
            search.sortMode = BullseyeSearch.SortMode.Distance;
            search.RefreshCandidates();

            EffectManager.SimpleMuzzleFlash(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidMegaCrab/MissileVoidMuzzleflash.prefab").WaitForCompletion(), gameObject, "MuzzleMouth", true);

            var targets = search.GetResults().ToList();

            for (int i = 0; i < targets.Count; i++)
            {
                var hurtBox = targets[i];

                var target = new GameObject("OrbTargetRef");
                var hitSphere = target.AddComponent<SphereCollider>();
                hitSphere.radius = 0;
                hitSphere.enabled = false;

                // The placeholder is not parented to the target, so its position stays fixed at
                // where the body was at this moment.
                target.transform.position = hurtBox.healthComponent.gameObject.transform.position;

                var group = target.AddComponent<HurtBoxGroup>();
                var box = target.AddComponent<HurtBox>();
                box.gameObject.layer = 0;
                box.teamIndex = TeamIndex.Player;
                box.healthComponent = null;
                box.isBullseye = false;
                box.damageModifier = HurtBox.DamageModifier.Normal;
                box.hurtBoxGroup = group;
                box.indexInGroup = 0;
                group.hurtBoxes = new HurtBox[] { box };
                group.mainHurtBox = box;
                group.bullseyeCount = 1;

                var orb = new SBarnacleOrb();
                orb.origin = mouthMuzzle.position;
                orb.target = box;
                orb.speed = orbSpeed;
                orb.owner = gameObject;
                // For example, a damage stat of 12 with a multiplier of 2 gives 24 per orb.
                orb.damage = damageStat * MainPlugin.secondaryDMG.Value;

                OrbManager.instance.AddOrb(orb);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Only the authority ends the state, once duration seconds have passed.
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
