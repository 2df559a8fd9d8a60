/*
 * Each physics tick, while no GenericObjectiveProvider is tracked, strips the Immune buff from the
 * attached body. Once any provider exists, such as the one VoidTowerMissionManager adds, the
 * immunity stays.
 */
using RoR2;
using UnityEngine;

namespace SVoidBarnacle
{
	internal class BossInvincibilityRemover : MonoBehaviour
	{
		private void OnEnable()
		{
			body = GetComponent<CharacterBody>();
		}

		private void FixedUpdate()
		{
			if (!HasTower && body && body.HasBuff(RoR2Content.Buffs.Immune))
			{
				body.RemoveBuff(RoR2Content.Buffs.Immune);
			}
		}

		private bool HasTower
		{
			get
			{
				return InstanceTracker.Any<GenericObjectiveProvider>();
			}
		}

		private CharacterBody body;
	}
}
