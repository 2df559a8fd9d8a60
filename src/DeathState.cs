/*
 * Death state for this boss built on the void crab's. On entering, it stops the music whose
 * playing ID MainPlugin stored. On the server it then fires SBarnacleBossDeathProjectile five
 * units above the body, owned by this body and using its damage stat and a crit roll. After that
 * the inherited entry runs. Each fixed update clears the muzzle transform before the base update,
 * and the death animation uses the void barnacle death state's layer, state, rate-parameter names
 * and duration.
 */
using RoR2;
using EntityStates;
using UnityEngine;
using RoR2.Projectile;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
    internal class DeathState : EntityStates.VoidMegaCrab.DeathState
    {
        public override void OnEnter()
        {
            AkSoundEngine.StopPlayingID(MainPlugin.playingMusic);
            // The bomb starts 5 units above the body's position, facing straight up.
            Vector3 position = base.characterBody.transform.position;
            position.y += 5f;
            FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
            fireProjectileInfo.projectilePrefab = Prefabs.SBarnacleBossDeathProjectile;
            fireProjectileInfo.position = position;
            fireProjectileInfo.rotation = Util.QuaternionSafeLookRotation(Vector3.up);
            fireProjectileInfo.owner = base.gameObject;
            fireProjectileInfo.damage = damageStat;
            fireProjectileInfo.crit = base.characterBody.RollCrit();
            // Only the server fires the bomb, so each peer's death state does not add its own.
            if (NetworkServer.active)
            {
                ProjectileManager.instance.FireProjectile(fireProjectileInfo);
            }
            // The inherited entry runs only after the bomb has been fired, so the projectile comes
            // before the base death logic.
            base.OnEnter();
        }

        public override void FixedUpdate()
        {
            // Cleared on every tick, so the inherited update never sees a muzzle transform.
            this.muzzleTransform = null;
            base.FixedUpdate();
        }

        public override void PlayDeathAnimation(float crossfadeDuration = 0.1f)
        {
            // The crossfade argument is not passed on; the void barnacle death state's static
            // duration is used for the animation.
            base.PlayAnimation(EntityStates.VoidBarnacle.DeathState.animationLayerName, EntityStates.VoidBarnacle.DeathState.animationStateName, EntityStates.VoidBarnacle.DeathState.animationPlaybackRateName, EntityStates.VoidBarnacle.DeathState.duration);
        }
    }
}
