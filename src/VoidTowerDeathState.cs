using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
    /// <summary>
    /// The tower's death: its homing bomb is fired from the tower, and the tower leaves no body.
    /// </summary>
    internal class VoidTowerDeathState : GenericCharacterDeath
    {
        public override void OnEnter()
        {
            // The bomb is fired before base.OnEnter, as DeathState fires its own.
            if (NetworkServer.active)
            {
                FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
                fireProjectileInfo.projectilePrefab = Prefabs.VoidTowerDeathProjectile;
                fireProjectileInfo.position = base.characterBody.transform.position;
                fireProjectileInfo.rotation = Util.QuaternionSafeLookRotation(Vector3.up);
                fireProjectileInfo.owner = base.gameObject;
                fireProjectileInfo.damage = damageStat;
                fireProjectileInfo.crit = base.characterBody.RollCrit();
                ProjectileManager.instance.FireProjectile(fireProjectileInfo);
            }
            base.OnEnter();
        }
    }
}
