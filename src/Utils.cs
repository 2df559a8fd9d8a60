/*
 * Static helpers shared across the mod that add hurt boxes and hit boxes to existing objects. They
 * also find meshes, materials and objects by name among every loaded Unity object, copy components
 * through reflection, and register effects with R2API. DirectorSpawn only builds a
 * DirectorSpawnRequest, which the caller then passes to DirectorCore itself, as Special does.
 * Run-level helpers check that both required expansions are enabled and kill the Monster team's
 * bodies on the server. The class has no fields, so no state carries over between calls.
 */
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using RoR2.Stats;
using RoR2.UI;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace SVoidBarnacle
{
    internal class Utils
    {
        /// <summary>
        /// Adds a small box-collider child at pos under parent, carrying a bullseye HurtBox tied to
        /// health, and appends it to the group's hurtBoxes array. The array is rebuilt through a
        /// list rather than resized, so the group's existing array must not be null. indexInGroup
        /// is left at its default.
        /// </summary>
        internal static void AddHurtbox(Transform parent, HurtBoxGroup hurtBoxGroup, HealthComponent health, Vector3 pos)
        {
            GameObject hitboxObject = new GameObject("hitbox");
            hitboxObject.transform.SetParent(parent);
            // At a scale of 0.1, the default unit BoxCollider is 0.1 units on each side before any
            // parent scaling.
            hitboxObject.transform.localScale = Vector3.one * 0.1f;
            hitboxObject.transform.localPosition = pos;

            hitboxObject.AddComponent<BoxCollider>();
            hitboxObject.layer = 12;

            HurtBox hurtbox = hitboxObject.AddComponent<HurtBox>();
            hurtbox.teamIndex = TeamIndex.Monster;
            hurtbox.healthComponent = health;
            hurtbox.isBullseye = true;
            hurtbox.damageModifier = HurtBox.DamageModifier.Normal;
            hurtbox.hurtBoxGroup = hurtBoxGroup;

            var list = hurtBoxGroup.hurtBoxes.ToList();
            list.Add(hurtbox);
            hurtBoxGroup.hurtBoxes = list.ToArray();
        }
        /// <summary>
        /// Calls action count times in a row; a count of zero or less never runs it.
        /// </summary>
        public static void Repeat(int count, Action action)
        {

            for (int i = 0; i < count; i++)
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// On the server only, kills each Monster-team master's body that has a health component;
        /// masters without a body are skipped.
        /// </summary>
        internal static void KillAllEnemies()
        {
            CharacterMaster[] array = UnityEngine.Object.FindObjectsOfType<CharacterMaster>();
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].teamIndex == TeamIndex.Monster)
                {
                    CharacterBody body = array[i].GetBody();
                    if (body && body.healthComponent && NetworkServer.active)
                    {
                        body.healthComponent.Suicide(null, null, DamageType.Generic);
                    }
                }
            }
        }

        /// <summary>
        /// True only when both the DLC1 expansion and this mod's own expansionDef are enabled for
        /// the current run; Run.instance must exist.
        /// </summary>
        internal static bool ExpansionsEnabled()
        {
            bool SotV = Run.instance.IsExpansionEnabled(Addressables.LoadAssetAsync<RoR2.ExpansionManagement.ExpansionDef>("RoR2/DLC1/Common/DLC1.asset").WaitForCompletion());
            bool svb = Run.instance.IsExpansionEnabled(Prefabs.expansionDef);
            if (!SotV || !svb)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns a request for the caller to submit, or null when there is no DirectorCore or the
        /// card is neither an interactable nor a character card. Interactable cards use minDistance
        /// and maxDistance. Character cards ignore those two values and instead get the team
        /// override and the team-limit flag. Each branch draws one value from the stage RNG to seed
        /// the request's own generator, which advances the stage RNG.
        /// </summary>
        internal static DirectorSpawnRequest DirectorSpawn(SpawnCard spawnCard, DirectorPlacementRule.PlacementMode placement, Vector3 position, TeamIndex index = TeamIndex.Monster, float minDistance = 0, float maxDistance = float.PositiveInfinity, bool ignoreLimit = false)
        {
            DirectorCore core = DirectorCore.instance;
            InteractableSpawnCard intCard = spawnCard as InteractableSpawnCard;
            CharacterSpawnCard charCard = spawnCard as CharacterSpawnCard;
            if (core)
            {
                if (intCard)
                {
                    Xoroshiro128Plus randomState = new Xoroshiro128Plus(Run.instance.stageRng.nextUint);
                    DirectorPlacementRule place = new DirectorPlacementRule
                    {
                        placementMode = placement,
                        minDistance = minDistance,
                        maxDistance = maxDistance,
                        position = position
                    };
                    return new DirectorSpawnRequest(spawnCard, place, randomState);
                }
                else if (charCard)
                {
                    Xoroshiro128Plus randomState = new Xoroshiro128Plus(Run.instance.stageRng.nextUint);
                    DirectorPlacementRule place = new DirectorPlacementRule
                    {
                        placementMode = placement,
                        position = position
                    };
                    DirectorSpawnRequest request = new DirectorSpawnRequest(charCard, place, randomState);
                    request.teamIndexOverride = index;
                    request.ignoreTeamMemberLimit = ignoreLimit;
                    return request;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the whole texture with a centred pivot; a missing texture gives null.
        /// </summary>
        internal static Sprite CreateSpriteFromTexture(Texture2D texture)
        {
            if (texture)
            {
                return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            return null;
        }

        /// <summary>
        /// Searches every loaded Mesh, including assets not in the scene, and returns the first
        /// exact name match or null.
        /// </summary>
        internal static Mesh FindInMeshByName(string name)
        {
            var meshes = Resources.FindObjectsOfTypeAll<Mesh>();
            for (int i = 0; i < meshes.Length; i++)
            {
                if (meshes[i].name == name)
                {
                    return meshes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a component of the original's runtime type to destination and copies only the
        /// public fields that GetFields returns. Properties and non-public fields keep the new
        /// component's defaults.
        /// </summary>
        internal static T CopyComponent<T>(T original, GameObject destination) where T : Component
        {
            System.Type type = original.GetType();
            Component copy = destination.AddComponent(type);
            System.Reflection.FieldInfo[] fields = type.GetFields();
            foreach (System.Reflection.FieldInfo field in fields)
            {
                field.SetValue(copy, field.GetValue(original));
            }
            return copy as T;
        }

        /// <summary>
        /// Also finds inactive objects; transforms with any hide flag set are skipped, and the
        /// first exact name match wins.
        /// </summary>
        internal static GameObject FindInActiveObjectByName(string name)
        {
            var transforms = Resources.FindObjectsOfTypeAll<Transform>();
            for (int i = 0; i < transforms.Length; i++)
            {
                if (transforms[i].hideFlags == HideFlags.None)
                {
                    if (transforms[i].name == name)
                    {
                        return transforms[i].gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a HitBox child with the given local scale under parent, and adds a new
        /// HitBoxGroup, named after it, to parent's own parent, which must exist. Each call adds
        /// another group component there instead of extending an existing group.
        /// </summary>
        internal static GameObject CreateHitbox(string name, Transform parent, Vector3 scale)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent);
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = scale;
            var hbGroup = parent.parent.gameObject.AddComponent<HitBoxGroup>();
            var hitbox = gameObject.AddComponent<HitBox>();
            gameObject.layer = LayerIndex.projectile.intVal;
            hbGroup.hitBoxes = new HitBox[] { hitbox };
            hbGroup.groupName = name;
            return gameObject;
        }

        /// <summary>
        /// Adds whichever of EffectComponent, DestroyOnTimer, NetworkIdentity and VFXAttributes the
        /// prefab lacks, then sets the EffectComponent to position and parent itself at the
        /// referenced transform and registers the prefab with R2API. A DestroyOnTimer that is
        /// already present keeps its own duration.
        /// </summary>
        internal static void RegisterEffect(GameObject effect, float duration, string soundName = "")
        {
            var effectHolder = effect.GetComponent<EffectComponent>();
            if (!effectHolder)
            {
                effectHolder = effect.AddComponent<EffectComponent>();
            }

            if (!effect.GetComponent<DestroyOnTimer>())
            {
                effect.AddComponent<DestroyOnTimer>().duration = duration;
            }

            if (!effect.GetComponent<NetworkIdentity>())
            {
                effect.AddComponent<NetworkIdentity>();
            }

            if (!effect.GetComponent<VFXAttributes>())
            {
                effect.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            }

            effectHolder.applyScale = false;
            effectHolder.effectIndex = EffectIndex.Invalid;
            effectHolder.parentToReferencedTransform = true;
            effectHolder.positionAtReferencedTransform = true;
            effectHolder.soundName = soundName;

            R2API.ContentAddition.AddEffect(effect);
        }

        /// <summary>
        /// Clones the default material of the first renderer on Commando's body model, then sets
        /// its colour, emission and normal-map shader properties from the arguments.
        /// </summary>
        internal static Material InstantiateMaterial(Color color, Texture tex, Color emColor, float emPower, Texture emTex, float normStr, Texture normTex)
        {
            var material = GameObject.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);

            if (material)
            {
                material.SetColor("_Color", color);
                material.SetTexture("_MainTex", tex);
                material.SetColor("_EmColor", emColor);
                material.SetFloat("_EmPower", emPower);
                material.SetTexture("_EmTex", emTex);
                material.SetFloat("_NormalStrength", normStr);
                material.SetTexture("_NormalTex", normTex);

                return material;
            }

            return material;
        }

        /// <summary>
        /// The same lookup as FindInActiveObjectByName, done over materials: hidden materials are
        /// skipped and the first exact name match is returned, or null.
        /// </summary>
        internal static Material FindMaterial(string name)
        {
            var materials = Resources.FindObjectsOfTypeAll<Material>();
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].hideFlags == HideFlags.None)
                {
                    if (materials[i].name == name)
                    {
                        return materials[i];
                    }
                }
            }
            return null;
        }
    }

}
