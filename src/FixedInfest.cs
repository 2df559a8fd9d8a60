/*
 * Replaces the infestor leap's physics step: it homes velocity on the target, fires the attack
 * server-side each tick, and ends on landing.
 */
using EntityStates;
using EntityStates.VoidInfestor;
using UnityEngine;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
	internal class FixedInfest : Infest
	{
		public override void FixedUpdate()
		{
			stopwatch += Time.fixedDeltaTime;
			if (targetTransform && characterMotor)
			{
				Vector3 toTarget = targetTransform.position - base.transform.position;
				Vector3 velocity = characterMotor.velocity;
				// Turns toward the target by at most velocityTurnRate degrees per second, leaving
				// speed unchanged.
				velocity = Vector3.RotateTowards(velocity, toTarget, Infest.velocityTurnRate * Time.fixedDeltaTime * Mathf.Deg2Rad, 0f);
				characterMotor.velocity = velocity;
				if (NetworkServer.active)
				{
					attack.Fire(null);
				}
			}
			if (characterDirection)
			{
				characterDirection.moveVector = characterMotor.velocity;
			}
			// The 0.1 s guard keeps a leap that starts on the ground from ending at once.
			if (base.isAuthority && characterMotor && characterMotor.isGrounded && stopwatch > 0.1f)
			{
				outer.SetNextStateToMain();
			}
		}

		private float stopwatch;
	}
}
