/*
 * Adds a GenericObjectiveProvider with the tower objective at Start; while it exists, the HasTower
 * checks report a tower.
 */
using System;
using RoR2;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
	internal class VoidTowerMissionManager : NetworkBehaviour
	{
		private void Start()
		{
			objectiveProvider = base.gameObject.AddComponent<GenericObjectiveProvider>();
			objectiveProvider.objectiveToken = "Destroy Void Tower";
		}

		private GenericObjectiveProvider objectiveProvider;
	}
}
