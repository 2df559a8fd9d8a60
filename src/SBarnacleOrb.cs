/*
 * An orb whose travel effect lasts its flight time. On arrival it drops an acid pool and an
 * infestor at the target, then destroys the target's object.
 */
using System;
using RoR2;
using RoR2.Orbs;
using RoR2.Projectile;
using UnityEngine;

namespace SVoidBarnacle
{
	internal class SBarnacleOrb : Orb
	{
		public override void Begin()
		{
			// Flight time is distance over speed, e.g. 60 units at 20 per second gives 3 s; a
			// speed of 0 gives infinity.
			duration = distanceToTarget / speed;
			EffectData effectData = new EffectData
			{
				origin = origin,
				genericFloat = duration
			};
			effectData.SetHurtBoxReference(target);
			EffectManager.SpawnEffect(Prefabs.SBarnacleBossOrbEffect, effectData, true);
		}

		public override void OnArrival()
		{
			// If the target is gone by arrival, nothing spawns.
			if (target)
			{
				ProjectileManager.instance.FireProjectile(Prefabs.SBarnacleBossAcidPoolProjectile, target.transform.position, Quaternion.identity, owner, damage, 0f, false, DamageColorIndex.Default, null, -1f);
				DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(Prefabs.InfestorSpawnCard, DirectorPlacementRule.PlacementMode.Direct, target.transform.position, TeamIndex.Monster, 0f, 0f, true));
				UnityEngine.Object.Destroy(target.gameObject);
			}
		}

		public float speed;

		internal GameObject owner;

		internal float damage;
	}
}
