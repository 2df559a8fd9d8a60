/*
 * Special skill state that plays a charge animation and, 1.5 seconds in, has the server spawn acid
 * larvae on the Monster team. It spawns one larva per participating player, each at a randomly
 * chosen mouth point. The mouth points are the world positions of the transforms named mouthSpawn
 * under the model's PortalOrigin child, captured once on entry. Each spawned larva gets the Void
 * and IgnoreFallDamage body flags, and the authority ends the state once its duration passes.
 */
using EntityStates;
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
    class Special : BaseSkillState
    {
        private float duration;
        private float baseDuration = 2.2f;
        private List<Vector3> spawnPos = new List<Vector3>();

        private float spawnDelay = 1.5f;

        private ChildLocator childLocator;

        private bool spawn = false;

        public override void OnEnter()
        {
            base.OnEnter();
            // The state lasts at least spawnDelay, so a high attack speed cannot end it unspawned.
            this.duration = Math.Max(baseDuration / attackSpeedStat, spawnDelay);
            this.childLocator = GetModelChildLocator();

            if (childLocator)
            {
                var root = childLocator.FindChild("PortalOrigin");
                if (root)
                {
                    // By default this returns root itself plus its active descendants, so mouth
                    // points under inactive objects are not collected.
                    var transforms = root.GetComponentsInChildren<Transform>();

                    for (int i = 0; i < transforms.Length; i++)
                    {
                        if (transforms[i] && transforms[i].name == "mouthSpawn")
                        {
                            spawnPos.Add(transforms[i].position);
                        }
                    }
                }
            }
            this.PlayAnimation("Gesture", "ChargeFire", "chargeFirePlaybackRate", this.spawnDelay);
            // Arms the one-time spawn that FixedUpdate checks.
            spawn = true;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Only the server spawns the larvae.
            if (fixedAge >= spawnDelay && spawn && NetworkServer.active)
            {
                // Cleared before the loop so that later ticks never spawn again.
                spawn = false;
                // For example, with 3 participating players, 3 larvae are requested, and each
                // position is drawn on its own, so two larvae may share a mouth.
                for (int i = 0; i < Run.instance.participatingPlayerCount; i++)
                {
                    var request = Utils.DirectorSpawn(Addressables.LoadAssetAsync<CharacterSpawnCard>("RoR2/DLC1/AcidLarva/cscAcidLarva.asset").WaitForCompletion(), 
                        DirectorPlacementRule.PlacementMode.Direct,
                        spawnPos.ElementAt(UnityEngine.Random.Range(0, spawnPos.Count)),
                        TeamIndex.Monster, 0f, 0f, true
                        );
                    // The flags are added only when the spawned instance has a CharacterMaster
                    // whose body exists.
                    request.onSpawnedServer += delegate (SpawnCard.SpawnResult result)
                    {
                        var master = result.spawnedInstance.GetComponent<CharacterMaster>();
                        if (master)
                        {
                            var body = master.GetBody();
                            if (body)
                            {
                                body.bodyFlags |= CharacterBody.BodyFlags.Void | CharacterBody.BodyFlags.IgnoreFallDamage;
                            }
                        }
                    };
                    DirectorCore.instance.TrySpawnObject(request);
                }
            }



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
