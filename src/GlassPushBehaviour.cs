/*
 * On the server, pushes entities of every team except Monster, Void and Lunar away from this
 * object, using TakeDamageForce.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
	internal class GlassPushBehaviour : MonoBehaviour
	{
		private void Start()
		{
			search.radius = radius;
			// The origin is fixed at the position this object has at Start, so later movement
			// doesn't move the sphere.
			search.origin = base.transform.position;
			search.mask = LayerIndex.entityPrecise.mask;
			mask = TeamMask.all;
			mask.RemoveTeam(TeamIndex.Monster);
			mask.RemoveTeam(TeamIndex.Void);
			mask.RemoveTeam(TeamIndex.Lunar);
		}

		private void FixedUpdate()
		{
			stopwatch += Time.fixedDeltaTime;
			if (stopwatch >= 0.25f)
			{
				// Distinct-entity filtering pushes each body once per pass, even if several of its
				// hurtboxes are in range.
				HurtBox[] hurtBoxes = search.RefreshCandidates().FilterCandidatesByHurtBoxTeam(mask).OrderCandidatesByDistance().FilterCandidatesByDistinctHurtBoxEntities().GetHurtBoxes();
				foreach (HurtBox hurtBox in hurtBoxes)
				{
					if (hurtBox.healthComponent && NetworkServer.active)
					{
						DamageInfo damageInfo = new DamageInfo();
						damageInfo.position = base.transform.position;
						// Self minus target, negated, points from this object to the target, so a
						// target on +x gets +3500 on x, away from here.
						damageInfo.force = (base.transform.position - hurtBox.healthComponent.transform.position).normalized * -3500f;
						damageInfo.rejected = false;
						hurtBox.healthComponent.TakeDamageForce(damageInfo, false, false);
					}
				}
			}
		}

		private SphereSearch search = new SphereSearch();

		public float radius = 80f;

		private float stopwatch;

		private TeamMask mask;
	}
}
