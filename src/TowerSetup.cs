/*
 * On enable, snaps a tower to height 8 with no rotation and swaps its model mesh for one found by
 * name. A fixed local rotation lays that mesh down.
 */
using EntityStates;
using HG;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
	internal class TowerSetup : NetworkBehaviour
	{
		private void OnEnable()
		{
			base.transform.position = new Vector3(base.transform.position.x, 8f, base.transform.position.z);
			base.transform.rotation = Quaternion.identity;
			ModelLocator modelLocator = GetComponent<ModelLocator>();
			if (modelLocator && modelLocator.modelTransform)
			{
				modelLocator.modelTransform.GetComponent<MeshFilter>().mesh = Utils.FindInMeshByName("Shrine");
				// Turned off so the ModelLocator stops realigning the model and the 270° X
				// rotation below holds.
				modelLocator.autoUpdateModelTransform = false;
				modelLocator.modelTransform.localRotation = Quaternion.Euler(270f, 0f, 0f);
			}
			if (NetworkServer.active)
			{
			}
		}

		private void FixedUpdate()
		{
		}

		private void OnDisable()
		{
		}
	}
}
