/*
 * Caches the Transforms under this object when it is enabled. Then each physics tick it
 * reactivates any cached object that is inactive in the hierarchy, and stops once 18 activations
 * have been counted.
 */
using RoR2;
using UnityEngine;

namespace SVoidBarnacle
{
	internal class EnableThisBSGarbage : MonoBehaviour
	{
		private void OnEnable()
		{
			transforms = GetComponentsInChildren<Transform>();
		}

		private void FixedUpdate()
		{
			if (activations >= 18)
			{
				return;
			}
			foreach (Transform transform in transforms)
			{
				if (!transform.gameObject.activeInHierarchy)
				{
					transform.gameObject.SetActive(true);
					activations++;
				}
			}
		}

		private Transform[] transforms;

		private int activations = 0;
	}
}
