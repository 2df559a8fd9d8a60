/*
 * Keeps the attached CharacterBody under the hidden invincibility buff until eight characters
 * whose object names contain "VoidTower" have died anywhere, then takes the buff off. Start
 * applies the buff, the global death hook counts those deaths while the component is enabled, and
 * FixedUpdate checks the tally.
 */
using System;
using UnityEngine;
using RoR2;

namespace SVoidBarnacle
{
    class InvincibilityManager : MonoBehaviour
    {

        CharacterBody body;
        int count = 0;

        void Start()
        {
            CharacterBody possibleBody = base.GetComponent<CharacterBody>();
            if(possibleBody)
            {
                body = possibleBody;
                body.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            }
        }

        private void OnEnable()
        {
            GlobalEventManager.onCharacterDeathGlobal += GlobalEventManager_onCharacterDeathGlobal;
        }

        private void OnDisable()
        {
            GlobalEventManager.onCharacterDeathGlobal -= GlobalEventManager_onCharacterDeathGlobal;
        }

        private void GlobalEventManager_onCharacterDeathGlobal(DamageReport damageReport)
        {
            if(damageReport.victimBody && damageReport.victimBody.name.Contains("VoidTower"))
            {
                count++;
            }
        }

        private void FixedUpdate()
        {
            // The tally keeps rising past eight, so the check uses >= rather than equality.
            if(body && count >= 8)
            {
                // Removes one stack per tick while any stack remains.
                if(body.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
                {
                    body.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
                }
            }
        }


    }
}
