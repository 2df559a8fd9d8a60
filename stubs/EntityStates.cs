// Stand-in for the game's entity states (namespace EntityStates) that src/ derives from or
// activates, and for the hook events (namespace On) of the states that the plug-in hooks.
using System;
using System.Linq;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
    public enum InterruptPriority
    {
        Any,
        Skill,
        Death
    }

    public struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }

        public Type stateType { get; }

        internal EntityState Instantiate() => stateType == null ? null : (EntityState)Activator.CreateInstance(stateType, true);
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;

        public GameObject gameObject => outer.gameObject;
        public Transform transform => outer.transform;
        public CharacterBody characterBody => outer.GetComponent<CharacterBody>();
        public CharacterMotor characterMotor => outer.GetComponent<CharacterMotor>();
        public CharacterDirection characterDirection => outer.GetComponent<CharacterDirection>();
        public ModelLocator modelLocator => outer.GetComponent<ModelLocator>();
        public bool isAuthority => Util.HasEffectiveAuthority(gameObject);

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
        }

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        // No animator is rebuilt, so there is nothing to play.
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
        }

        protected Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;
        protected ChildLocator GetModelChildLocator() => GetModelTransform() ? GetModelTransform().GetComponent<ChildLocator>() : null;
        protected Transform FindModelChild(string childName) => GetModelChildLocator() ? GetModelChildLocator().FindChild(childName) : null;

        protected Ray GetAimRay()
        {
            InputBankTest input = outer.GetComponent<InputBankTest>();
            return input ? new Ray(input.aimOrigin, input.aimDirection) : new Ray(transform.position, transform.forward);
        }
    }

    public class BaseState : EntityState
    {
        protected float damageStat;
        protected float attackSpeedStat = 1f;

        public override void OnEnter()
        {
            base.OnEnter();
            if (characterBody)
            {
                damageStat = characterBody.damage;
                attackSpeedStat = characterBody.attackSpeed > 0f ? characterBody.attackSpeed : 1f;
            }
        }

        protected bool RollCrit() => characterBody && characterBody.RollCrit();
    }

    public class BaseSkillState : BaseState
    {
    }

    public class Idle : EntityState
    {
    }

    public class GenericCharacterMain : BaseState
    {
    }

    /// <summary>
    /// Plays the death animation; the body goes at once when its model leaves no corpse, else
    /// after bodyPreservationDuration.
    /// </summary>
    public class GenericCharacterDeath : BaseState
    {
        public static float bodyPreservationDuration = 2f;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayDeathAnimation();
            if (NetworkServer.active && modelLocator && modelLocator.noCorpse)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (NetworkServer.active && fixedAge >= bodyPreservationDuration)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }

        public virtual void PlayDeathAnimation(float crossfadeDuration = 0.1f)
        {
            PlayAnimation("Body", "Death", "Death.playbackRate", crossfadeDuration);
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}

namespace EntityStates.VoidMegaCrab
{
    public class DeathState : GenericCharacterDeath
    {
        protected Transform muzzleTransform;
    }
}

namespace EntityStates.VoidBarnacle
{
    public class DeathState : GenericCharacterDeath
    {
        public static string animationLayerName = "Body";
        public static string animationStateName = "Death";
        public static string animationPlaybackRateName = "Death.playbackRate";
        public static float duration = 1.5f;
    }
}

namespace EntityStates.VoidBarnacle.Weapon
{
    /// <summary>
    /// Charges at the mouth with chargeVfxPrefab, then goes on to Fire.
    /// </summary>
    public class ChargeFire : BaseState
    {
        public static float baseDuration = 1f;
        public static GameObject chargeVfxPrefab = (GameObject)AssetCatalog.Load("RoR2/DLC1/VoidBarnacle/VoidBarnacleCharge.prefab", typeof(GameObject));
        private float duration;
        private GameObject chargeVfxInstance;

        public override void OnEnter() => On.EntityStates.VoidBarnacle.Weapon.ChargeFire.Run(self => self.Enter(), this);

        private void Enter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            Transform muzzle = FindModelChild(Fire.muzzleName);
            if (muzzle && chargeVfxPrefab)
            {
                chargeVfxInstance = UnityEngine.Object.Instantiate(chargeVfxPrefab, muzzle.position, muzzle.rotation);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextState(new Fire());
            }
        }

        public override void OnExit()
        {
            if (chargeVfxInstance)
            {
                UnityEngine.Object.Destroy(chargeVfxInstance);
            }
            base.OnExit();
        }
    }

    /// <summary>
    /// Fires projectilePrefab from the mouth along the aim, for damage x damageCoefficient.
    /// </summary>
    public class Fire : BaseState
    {
        public static float baseDuration = 0.5f;
        public static float damageCoefficient = 1f;
        public static string muzzleName = "MuzzleMouth";
        public static GameObject projectilePrefab = (GameObject)AssetCatalog.Load("RoR2/DLC1/VoidBarnacle/VoidBarnacleBullet.prefab", typeof(GameObject));
        public static GameObject muzzleflashEffectPrefab = (GameObject)AssetCatalog.Load("RoR2/DLC1/VoidBarnacle/VoidBarnacleMuzzleflash.prefab", typeof(GameObject));
        private float duration;

        public override void OnEnter() => On.EntityStates.VoidBarnacle.Weapon.Fire.Run(self => self.Enter(), this);

        private void Enter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            EffectManager.SimpleMuzzleFlash(muzzleflashEffectPrefab, gameObject, muzzleName, false);
            if (isAuthority)
            {
                Ray aimRay = GetAimRay();
                Transform muzzle = FindModelChild(muzzleName);
                ProjectileManager.instance.FireProjectile(projectilePrefab, muzzle ? muzzle.position : aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), gameObject, damageStat * damageCoefficient, 0f, RollCrit());
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }
}

namespace EntityStates.VoidInfestor
{
    /// <summary>
    /// Leaps at the nearest foe and hits with the "Infest" hit box; the leap ends on the ground.
    /// </summary>
    public class Infest : BaseState
    {
        public static float velocityTurnRate = 90f;
        public static float leapSpeed = 20f;
        public static float infestDamageCoefficient = 1f;
        protected Transform targetTransform;
        protected OverlapAttack attack;

        public override void OnEnter()
        {
            base.OnEnter();
            HurtBox target = new BullseyeSearch
            {
                searchOrigin = transform.position,
                maxDistanceFilter = 100f,
                teamMaskFilter = TeamMask.AllExcept(TeamComponent.GetObjectTeam(gameObject))
            }.RefreshCandidates().GetResults().FirstOrDefault();
            targetTransform = target ? target.transform : null;
            if (characterMotor)
            {
                Vector3 toward = targetTransform ? (targetTransform.position - transform.position).normalized : transform.forward;
                characterMotor.velocity = toward * leapSpeed + Vector3.up * 8f;
                characterMotor.isGrounded = false;
            }
            Transform model = GetModelTransform();
            attack = new OverlapAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = TeamComponent.GetObjectTeam(gameObject),
                damage = damageStat * infestDamageCoefficient,
                isCrit = RollCrit(),
                hitBoxGroup = model ? model.GetComponents<HitBoxGroup>().FirstOrDefault(g => g.groupName == "Infest") : null
            };
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (NetworkServer.active)
            {
                attack.Fire();
            }
            if (isAuthority && characterMotor && characterMotor.isGrounded)
            {
                outer.SetNextStateToMain();
            }
        }
    }
}

namespace On.EntityStates.VoidBarnacle.Weapon
{
    // Hook events in the hook generator's shape: each handler gets the original and the state.
    public static class ChargeFire
    {
        public delegate void orig_OnEnter(global::EntityStates.VoidBarnacle.Weapon.ChargeFire self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.VoidBarnacle.Weapon.ChargeFire self);
        public static event hook_OnEnter OnEnter;

        internal static void Run(orig_OnEnter orig, global::EntityStates.VoidBarnacle.Weapon.ChargeFire self)
        {
            foreach (hook_OnEnter hook in OnEnter?.GetInvocationList() ?? new Delegate[0])
            {
                orig_OnEnter inner = orig;
                orig = s => hook(inner, s);
            }
            orig(self);
        }
    }

    public static class Fire
    {
        public delegate void orig_OnEnter(global::EntityStates.VoidBarnacle.Weapon.Fire self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.VoidBarnacle.Weapon.Fire self);
        public static event hook_OnEnter OnEnter;

        internal static void Run(orig_OnEnter orig, global::EntityStates.VoidBarnacle.Weapon.Fire self)
        {
            foreach (hook_OnEnter hook in OnEnter?.GetInvocationList() ?? new Delegate[0])
            {
                orig_OnEnter inner = orig;
                orig = s => hook(inner, s);
            }
            orig(self);
        }
    }
}
