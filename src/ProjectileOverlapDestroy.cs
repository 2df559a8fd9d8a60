/*
 * Adds a listener after the base Start so that the projectile's first server-side hit destroys its
 * GameObject.
 */
using System;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Events;

namespace SVoidBarnacle
{
	internal class ProjectileOverlapDestroy : ProjectileOverlapAttack
	{
		private void Start()
		{
			base.Start();
			onServerHit.AddListener(new UnityAction(Destroy));
		}

		private void Destroy()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
