/*
 * Each fixed step on the server, every hurt box entity within the configured radius, on any team
 * but monster, void and lunar, is pushed toward this object by a force of the configured size,
 * with no damage dealt; the search centre moves with the object.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
    /// <summary>
    /// Pulls every body within pullRadius toward this object, except monster, void and lunar
    /// teams.
    /// </summary>
    internal class PullNearbyButBetter : MonoBehaviour
    {
        private void Start()
        {
            search.radius = MainPlugin.pullRadius.Value;
            search.mask = LayerIndex.entityPrecise.mask;
            mask = TeamMask.all;
            mask.RemoveTeam(TeamIndex.Monster);
            mask.RemoveTeam(TeamIndex.Void);
            mask.RemoveTeam(TeamIndex.Lunar);
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            // Unlike GlassPushBehaviour, the origin follows this object.
            search.origin = base.transform.position;
            HurtBox[] hurtBoxes = search.RefreshCandidates().FilterCandidatesByHurtBoxTeam(mask).FilterCandidatesByDistinctHurtBoxEntities().GetHurtBoxes();
            foreach (HurtBox hurtBox in hurtBoxes)
            {
                if (hurtBox.healthComponent)
                {
                    DamageInfo damageInfo = new DamageInfo();
                    damageInfo.position = base.transform.position;
                    // The direction runs from the body to this object and is normalized, so the
                    // force has the size of pullCoefficient at any distance.
                    damageInfo.force = (base.transform.position - hurtBox.healthComponent.transform.position).normalized * MainPlugin.pullCoefficient.Value;
                    damageInfo.rejected = false;
                    hurtBox.healthComponent.TakeDamageForce(damageInfo, false, false);
                }
            }
        }

        private SphereSearch search = new SphereSearch();

        private TeamMask mask;
    }
}
