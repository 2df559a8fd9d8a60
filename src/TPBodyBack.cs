/*
 * Each physics tick checks the body's position against a fixed box and teleports the body to a
 * fixed point when it leaves.
 */
using RoR2;
using UnityEngine;

namespace SVoidBarnacle
{
	internal class TPBodyBack : MonoBehaviour
	{
		private void OnEnable()
		{
			body = GetComponent<CharacterBody>();
		}

		private void FixedUpdate()
		{
			if (!body)
			{
				return;
			}
			// Allowed ranges, all exclusive, are y 0 to 123, x ±210 and z ±200.
			if (base.transform.position.y >= 123f || base.transform.position.y <= 0f)
			{
				TP();
			}
			if (base.transform.position.x >= 210f || base.transform.position.x <= -210f)
			{
				TP();
			}
			if (base.transform.position.z >= 200f || base.transform.position.z <= -200f)
			{
				TP();
			}
		}

		private void TP()
		{
			// Only the instance with effective authority moves the body.
			if (Util.HasEffectiveAuthority(base.gameObject))
			{
				TeleportHelper.TeleportBody(body, new Vector3(3.91415f, 9.202844f, 175.6126f));
			}
		}

		public CharacterBody body;

		public float currentDistance;

		public float maxDistance = 20f;

		public Vector3 point = new Vector3(0f, -13f, 0f);
	}
}
