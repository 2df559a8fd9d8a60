// Stand-in for the game (namespace RoR2 and its parts): bodies, health, teams, masters, the run
// and its stages, the directors, encounters, effects, pickups and sound, written from what src/
// and example/ call. Every answer is worked out from the objects it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.ExpansionManagement;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    /// <summary>
    /// Run.StartRun creates player masters on the Player team and calls AdvanceStage. AdvanceStage
    /// calls Host.ClearScene, counts a cleared normal stage, builds a director object, starts the
    /// Stage, lets SceneDirector place the teleporter if its card loads, then spawns each player
    /// body at a fixed point. HealthComponent takes damage through armor and crit; on death it
    /// raises the global event, pays gold to the killer's master, sends the body's state machines
    /// to their death or main states and destroys a non-player master. GenericSkill,
    /// EntityStateMachine and BaseAI each advance in FixedUpdate, and a queued state is entered on
    /// the machine's next step. The flow reads Run.instance, Stage.instance and
    /// DirectorCore.instance, which are shared statics.
    /// </summary>
    public enum TeamIndex : sbyte
    {
        None = -1,
        Neutral,
        Player,
        Monster,
        Lunar,
        Void,
        Count
    }

    public struct TeamMask
    {
        public int mask;
        public static readonly TeamMask all = new TeamMask { mask = (1 << (int)TeamIndex.Count) - 1 };
        public static readonly TeamMask allButNeutral = new TeamMask { mask = all.mask & ~(1 << (int)TeamIndex.Neutral) };
        public void RemoveTeam(TeamIndex team) => mask &= ~(1 << (int)team);
        public bool HasTeam(TeamIndex team) => team >= 0 && (mask & 1 << (int)team) != 0;

        internal static TeamMask AllExcept(TeamIndex team)
        {
            TeamMask result = allButNeutral;
            result.RemoveTeam(team);
            return result;
        }
    }

    public enum DamageType
    {
        Generic = 0
    }

    public enum DamageColorIndex
    {
        Default
    }

    public enum HullClassification
    {
        Human,
        Golem,
        BeetleQueen
    }

    public enum SkillSlot
    {
        None = -1,
        Primary,
        Secondary,
        Utility,
        Special
    }

    public enum SceneType
    {
        Invalid = -1,
        Stage = 1,
        Intermission = 2
    }

    public enum EffectIndex
    {
        Invalid = -1
    }

    public enum ItemIndex
    {
        None = -1
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.Neutral;

        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            TeamComponent team = gameObject ? gameObject.GetComponent<TeamComponent>() : null;
            return team ? team.teamIndex : TeamIndex.None;
        }
    }

    public class BuffDef : ScriptableObject
    {
    }

    public class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex;
    }

    public static class RoR2Content
    {
        public static class Items
        {
            public static readonly ItemDef ShinyPearl = new ItemDef { name = "ShinyPearl", itemIndex = (ItemIndex)0 };
        }

        public static class Buffs
        {
            public static readonly BuffDef Immune = new BuffDef { name = "Immune" };
            public static readonly BuffDef HiddenInvincibility = new BuffDef { name = "HiddenInvincibility" };
        }
    }

    public static class DLC1Content
    {
        public static class Items
        {
            public static readonly ItemDef VoidMegaCrabItem = new ItemDef { name = "VoidMegaCrabItem", itemIndex = (ItemIndex)1 };
        }
    }

    public struct PickupIndex
    {
        public readonly int value;
        public PickupIndex(int value) { this.value = value; }
        public static readonly PickupIndex none = new PickupIndex(-1);
        public override string ToString()
        {
            int index = value;
            return PickupCatalog.items.FirstOrDefault(i => (int)i.itemIndex == index)?.name ?? "none";
        }
    }

    public static class PickupCatalog
    {
        internal static readonly ItemDef[] items = { RoR2Content.Items.ShinyPearl, DLC1Content.Items.VoidMegaCrabItem };
        public static PickupIndex FindPickupIndex(ItemIndex itemIndex) => items.Any(i => i.itemIndex == itemIndex) ? new PickupIndex((int)itemIndex) : PickupIndex.none;
    }

    public class PickupDropletController : MonoBehaviour
    {
        public PickupIndex pickupIndex;
        public Vector3 velocity;

        /// <summary>
        /// Here only an empty object holding the index and velocity is made, and nothing moves it
        /// or turns it into a pickup. In the game the droplet is a networked prefab that falls and
        /// becomes a pickup.
        /// </summary>
        public static void CreatePickupDroplet(PickupIndex pickupIndex, Vector3 position, Vector3 velocity)
        {
            var droplet = new GameObject("PickupDroplet");
            droplet.transform.position = position;
            var controller = droplet.AddComponent<PickupDropletController>();
            controller.pickupIndex = pickupIndex;
            controller.velocity = velocity;
        }
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        /// <summary>
        /// The strings table starts empty, so each token comes back unchanged until entries are
        /// added. The game loads its text from language files.
        /// </summary>
        public static string GetString(string token) => token != null && strings.TryGetValue(token, out string text) ? text : token;
    }

    public static class Util
    {
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => forward.sqrMagnitude > 1e-10f ? Quaternion.LookRotation(forward) : Quaternion.identity;

        // The example runs as the host, which has authority over everything.
        public static bool HasEffectiveAuthority(GameObject gameObject) => gameObject;
    }

    public struct LayerIndex
    {
        public int intVal;
        public LayerMask mask => new LayerMask { value = 1 << intVal };
        public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 12 };
        public static readonly LayerIndex projectile = new LayerIndex { intVal = 14 };
    }

    public static class TeleportHelper
    {
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition)
        {
            body.transform.position = targetFootPosition;
            CharacterMotor motor = body.GetComponent<CharacterMotor>();
            if (motor)
            {
                motor.velocity = Vector3.zero;
            }
        }
    }

    public class DamageInfo
    {
        public float damage;
        public GameObject attacker;
        public GameObject inflictor;
        public Vector3 position;
        public Vector3 force;
        public bool crit;
        public float procCoefficient = 1f;
        public DamageType damageType;
        public bool rejected;
    }

    public class DamageReport
    {
        public DamageInfo damageInfo;
        public CharacterBody victimBody;
    }

    public static class GlobalEventManager
    {
        public static event Action<DamageReport> onCharacterDeathGlobal;
        internal static void OnCharacterDeath(DamageReport report) => onCharacterDeathGlobal?.Invoke(report);
    }

    public class CharacterBody : MonoBehaviour
    {
        [Flags]
        public enum BodyFlags
        {
            None = 0,
            IgnoreFallDamage = 1,
            ImmuneToExecutes = 2,
            HasBackstabImmunity = 4,
            Void = 8,
            ImmuneToVoidDeath = 16
        }

        public static event Action<CharacterBody> onBodyStartGlobal;

        public string baseNameToken;
        public string subtitleNameToken;
        public BodyFlags bodyFlags;
        public HullClassification hullClassification;
        public float baseMaxHealth = 100f, levelMaxHealth;
        public float baseRegen, levelRegen;
        public float baseDamage = 12f, levelDamage;
        public float baseAttackSpeed = 1f, levelAttackSpeed;
        public float baseCrit, levelCrit;
        public float baseArmor, levelArmor;
        public float level = 1f;
        [NonSerialized] public CharacterMaster master;
        private readonly List<BuffDef> buffs = new List<BuffDef>();

        /// <summary>
        /// These stats are only base values plus level growth. The game's RecalculateStats also
        /// folds in items, buffs and other modifiers, and this stub applies none of them.
        /// </summary>
        public float maxHealth => baseMaxHealth + levelMaxHealth * (level - 1f);
        public float regen => baseRegen + levelRegen * (level - 1f);
        public float damage => baseDamage + levelDamage * (level - 1f);
        public float attackSpeed => baseAttackSpeed + levelAttackSpeed * (level - 1f);
        public float crit => baseCrit + levelCrit * (level - 1f);
        public float armor => baseArmor + levelArmor * (level - 1f);

        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();

        public bool HasBuff(BuffDef buff) => buffs.Contains(buff);
        public void AddBuff(BuffDef buff) => buffs.Add(buff);
        public void RemoveBuff(BuffDef buff) => buffs.Remove(buff);
        public IEnumerable<BuffDef> activeBuffs => buffs.Distinct();
        public bool RollCrit() => UnityEngine.Random.Range(0f, 100f) < crit;

        private void Start()
        {
            onBodyStartGlobal?.Invoke(this);
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;
        private CharacterBody bodyComponent;

        public CharacterBody body => bodyComponent ? bodyComponent : bodyComponent = GetComponent<CharacterBody>();
        public float fullHealth => body.maxHealth;
        public bool alive => health > 0f;
        public float combinedHealthFraction => health / fullHealth;

        private void Awake()
        {
            health = fullHealth;
        }

        private void FixedUpdate()
        {
            if (alive)
            {
                health = Math.Min(fullHealth, health + body.regen * Time.fixedDeltaTime);
            }
        }

        public void TakeDamage(DamageInfo damageInfo)
        {
            if (!alive || body.HasBuff(RoR2Content.Buffs.Immune) || body.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
            {
                damageInfo.rejected = true;
                return;
            }
            float armor = body.armor;
            // Here damage comes straight off health. The game's HealthComponent first lets shield
            // and barrier absorb damage, which this stub does not model.
            float damage = damageInfo.damage * (damageInfo.crit ? 2f : 1f) * (armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor));
            TakeDamageForce(damageInfo);
            health -= damage;
            if (health <= 0f)
            {
                Die(damageInfo);
            }
        }

        /// <summary>
        /// Both flags are ignored here, and only a CharacterMotor's velocity changes. The game
        /// passes them on to the motor's force call.
        /// </summary>
        public void TakeDamageForce(DamageInfo damageInfo, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            CharacterMotor motor = GetComponent<CharacterMotor>();
            if (motor)
            {
                motor.velocity += damageInfo.force / motor.mass;
                motor.isGrounded &= motor.velocity.y <= 0f;
            }
        }

        public void Suicide(GameObject killerOverride = null, GameObject inflictorOverride = null, DamageType damageType = DamageType.Generic)
        {
            if (alive)
            {
                Die(new DamageInfo { attacker = killerOverride, inflictor = inflictorOverride, damage = health, damageType = damageType, position = transform.position });
            }
        }

        // Death: the global event, the reward to the killer's master, the body's death state, and
        // a monster's master goes.
        private void Die(DamageInfo damageInfo)
        {
            health = 0f;
            GlobalEventManager.OnCharacterDeath(new DamageReport { damageInfo = damageInfo, victimBody = body });
            DeathRewards rewards = GetComponent<DeathRewards>();
            CharacterBody killer = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
            // Only gold is paid here, straight to the killer's master. The stub never grants
            // expReward, while a kill in the game also awards experience.
            if (rewards && killer && killer.master)
            {
                killer.master.money += rewards.goldReward;
            }
            CharacterDeathBehavior death = GetComponent<CharacterDeathBehavior>();
            if (death)
            {
                death.OnDeath();
            }
            if (body.master && body.master.teamIndex != TeamIndex.Player)
            {
                UnityEngine.Object.Destroy(body.master.gameObject);
            }
        }
    }

    public class DeathRewards : MonoBehaviour
    {
        public uint goldReward;
        public uint expReward;
    }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public SerializableEntityStateType deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));

        internal void OnDeath()
        {
            foreach (EntityStateMachine machine in GetComponents<EntityStateMachine>())
            {
                if (machine.customName == "Body")
                {
                    machine.SetNextState(deathState.Instantiate());
                }
                else
                {
                    machine.SetNextStateToMain();
                }
            }
        }
    }

    public class SetStateOnHurt : MonoBehaviour
    {
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
        public Transform modelBaseTransform;
        public bool autoUpdateModelTransform = true;
        public bool dontReleaseModelOnDeath;
        public bool dontDetatchFromParent;
        public bool noCorpse;
        public bool normalizeToFloor;
        public bool preserveModel;
    }

    public class CharacterModel : MonoBehaviour
    {
        [Serializable]
        public struct RendererInfo
        {
            public Material defaultMaterial;
        }

        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
    }

    public class PrintController : MonoBehaviour
    {
    }

    public class ObjectScaleCurve : MonoBehaviour
    {
    }

    public class ChildLocator : MonoBehaviour
    {
        [Serializable]
        public struct NameTransformPair
        {
            public string name;
            public Transform transform;
        }

        public NameTransformPair[] transformPairs = new NameTransformPair[0];

        public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = new HurtBox[0];
        public HurtBox mainHurtBox;
        public int bullseyeCount;
    }

    public class HurtBox : MonoBehaviour
    {
        public enum DamageModifier
        {
            Normal
        }

        public HealthComponent healthComponent;
        public TeamIndex teamIndex;
        public bool isBullseye;
        public DamageModifier damageModifier;
        public HurtBoxGroup hurtBoxGroup;
        public int indexInGroup;

        // A body's box answers for its body's team.
        internal TeamIndex team => healthComponent ? TeamComponent.GetObjectTeam(healthComponent.gameObject) : teamIndex;
        internal bool live => healthComponent && healthComponent.alive;
    }

    public class HitBox : MonoBehaviour
    {
    }

    public class HitBoxGroup : MonoBehaviour
    {
        public HitBox[] hitBoxes = new HitBox[0];
        public string groupName;
    }

    public class InputBankTest : MonoBehaviour
    {
        public Vector3 aimDirection = Vector3.forward;
        public Vector3 aimOrigin => transform.position;
    }

    /// <summary>
    /// Plain movement: velocity, gravity off the ground, a floor at the height the body started
    /// on, and ground friction.
    /// </summary>
    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 velocity;
        public float mass = 100f;
        public bool isGrounded = true;
        private float floor;

        private void Start()
        {
            floor = transform.position.y;
        }

        private void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            if (isGrounded)
            {
                velocity = new Vector3(velocity.x * (1f - 5f * dt), velocity.y, velocity.z * (1f - 5f * dt));
            }
            else
            {
                velocity.y -= 30f * dt;
            }
            Vector3 position = transform.position + velocity * dt;
            isGrounded = position.y <= floor && velocity.y <= 0f;
            if (isGrounded)
            {
                position.y = floor;
                velocity.y = 0f;
            }
            transform.position = position;
        }
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
    }

    public class SkillLocator : MonoBehaviour
    {
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken;
            public string skillDescriptionToken;
            public Sprite icon;
        }

        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;
        public PassiveSkill passiveSkill;

        public GenericSkill GetSkill(SkillSlot slot)
        {
            switch (slot)
            {
                case SkillSlot.Primary: return primary;
                case SkillSlot.Secondary: return secondary;
                case SkillSlot.Utility: return utility;
                case SkillSlot.Special: return special;
                default: return null;
            }
        }
    }

    /// <summary>
    /// A skill slot: its family's first variant, a stock that recharges, and execution into the
    /// state machine that its skill def names.
    /// </summary>
    public class GenericSkill : MonoBehaviour
    {
        // Set through reflection, as the plug-in does.
#pragma warning disable CS0649
        [SerializeField] private SkillFamily _skillFamily;
#pragma warning restore CS0649
        private int stock;
        private float rechargeStopwatch;

        public SkillFamily skillFamily => _skillFamily;
        public SkillDef skillDef => _skillFamily && _skillFamily.variants.Length > 0 ? _skillFamily.variants[0].skillDef : null;
        private EntityStateMachine machine => skillDef ? EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName) : null;

        public bool IsReady() => skillDef && stock >= skillDef.requiredStock;

        private void Start()
        {
            stock = skillDef ? skillDef.baseMaxStock : 0;
        }

        private void FixedUpdate()
        {
            SkillDef def = skillDef;
            if (!def || stock >= def.baseMaxStock || def.beginSkillCooldownOnSkillEnd && machine && !machine.IsInMainState())
            {
                return;
            }
            rechargeStopwatch += Time.fixedDeltaTime;
            if (rechargeStopwatch >= def.baseRechargeInterval)
            {
                rechargeStopwatch = 0f;
                stock = Math.Min(def.baseMaxStock, stock + def.rechargeStock);
            }
        }

        /// <summary>
        /// Here a skill fires only when its machine is in its main state with nothing queued. The
        /// game instead weighs the skill def's interruptPriority against the running state, and
        /// this stub never reads that field.
        /// </summary>
        public bool ExecuteIfReady()
        {
            EntityStateMachine target = machine;
            if (!IsReady() || !target || !target.IsInMainState())
            {
                return false;
            }
            stock -= skillDef.stockToConsume;
            target.SetNextState(skillDef.activationState.Instantiate());
            return true;
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;
        [NonSerialized] private EntityState current;
        [NonSerialized] private EntityState next;

        public EntityState state => current;

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            return gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);
        }

        public void SetNextState(EntityState newNextState) => next = newNextState;
        public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate());
        internal bool IsInMainState() => next == null && current != null && current.GetType() == mainStateType.stateType;

        private void Start()
        {
            if (current == null && next == null)
            {
                SetState(initialStateType.Instantiate());
            }
        }

        private void FixedUpdate()
        {
            if (next != null)
            {
                EntityState entering = next;
                next = null;
                SetState(entering);
            }
            current?.FixedUpdate();
        }

        private void SetState(EntityState newState)
        {
            current?.OnExit();
            current = newState;
            newState.outer = this;
            newState.OnEnter();
        }
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex = TeamIndex.Monster;
        public uint money;
        [NonSerialized] private CharacterBody body;

        public CharacterBody GetBody() => body;

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            GameObject bodyObject = UnityEngine.Object.Instantiate(bodyPrefab, position, rotation);
            body = bodyObject.GetComponent<CharacterBody>();
            body.master = this;
            TeamComponent team = bodyObject.GetComponent<TeamComponent>();
            if (team)
            {
                team.teamIndex = teamIndex;
            }
            return body;
        }
    }

    public class SceneDef : ScriptableObject
    {
        public string cachedName;
        public SceneType sceneType = SceneType.Stage;
        public MusicTrackDef mainTrack;
    }

    public class MusicTrackDef : ScriptableObject
    {
    }

    public class ExplicitPickupDropTable : ScriptableObject
    {
    }

    /// <summary>
    /// The run: its players, the stages it goes through and their clear count, its seed and its
    /// expansions.
    /// </summary>
    public class Run : MonoBehaviour
    {
        private static readonly string[] stageNames = { "golemplains", "goolake", "frozenwall", "dampcavesimple", "skymeadow" };

        public static Run instance { get; private set; }
        public int stageClearCount;
        public Xoroshiro128Plus stageRng;
        public SceneDef nextStageScene;
        public readonly List<CharacterMaster> players = new List<CharacterMaster>();
        private readonly List<ExpansionDef> expansions = new List<ExpansionDef>();

        public int participatingPlayerCount => players.Count;
        public bool IsExpansionEnabled(ExpansionDef expansionDef) => expansions.Contains(expansionDef);

        // The game's part: a new run with these players and expansions, on its first stage.
        public static Run StartRun(int playerCount, params ExpansionDef[] enabledExpansions)
        {
            if (instance)
            {
                UnityEngine.Object.DestroyImmediate(instance.gameObject);
            }
            Host.ClearScene();
            var runObject = new GameObject("Run");
            UnityEngine.Object.DontDestroyOnLoad(runObject);
            instance = runObject.AddComponent<Run>();
            instance.expansions.AddRange(enabledExpansions);
            instance.stageRng = new Xoroshiro128Plus((ulong)UnityEngine.Random.Range(0, int.MaxValue));
            var playerBody = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
            for (int i = 0; i < playerCount; i++)
            {
                var masterObject = new GameObject("PlayerMaster" + (i + 1));
                masterObject.transform.SetParent(runObject.transform);
                CharacterMaster master = masterObject.AddComponent<CharacterMaster>();
                master.teamIndex = TeamIndex.Player;
                master.bodyPrefab = playerBody;
                instance.players.Add(master);
            }
            instance.nextStageScene = Scene(stageNames[0]);
            instance.AdvanceStage(instance.nextStageScene);
            return instance;
        }

        private static SceneDef Scene(string sceneName) => AssetCatalog.Load($"RoR2/Base/{sceneName}/{sceneName}.asset", typeof(SceneDef)) as SceneDef;

        /// <summary>
        /// Moves the run to a scene: the old scene goes, a normal stage left counts as cleared, the
        /// stage starts, the scene director populates it and the players' bodies appear.
        /// </summary>
        public void AdvanceStage(SceneDef scene)
        {
            if (Stage.instance && Stage.instance.sceneDef.sceneType == SceneType.Stage)
            {
                stageClearCount++;
            }
            Host.ClearScene();
            if (scene.sceneType == SceneType.Stage)
            {
                int index = Array.IndexOf(stageNames, scene.cachedName);
                nextStageScene = Scene(stageNames[(index + 1) % stageNames.Length]);
            }
            var directorObject = new GameObject("Director");
            directorObject.AddComponent<DirectorCore>();
            directorObject.AddComponent<CombatDirector>();
            directorObject.AddComponent<CombatDirector>();
            SceneDirector sceneDirector = directorObject.AddComponent<SceneDirector>();
            sceneDirector.teleporterSpawnCard = AssetCatalog.Load("RoR2/Base/Teleporters/iscTeleporter.asset", typeof(InteractableSpawnCard)) as InteractableSpawnCard;
            sceneDirector.monsterCredit = 100 + 50 * stageClearCount;
            sceneDirector.interactableCredit = 200;
            Stage stage = new GameObject("Stage " + scene.cachedName).AddComponent<Stage>();
            stage.sceneDef = scene;
            Stage.StartStage(stage);
            sceneDirector.Populate();
            for (int i = 0; i < players.Count; i++)
            {
                players[i].SpawnBody(new Vector3(i * 6f, 0f, 120f), Quaternion.identity);
            }
        }
    }

    public class Stage : MonoBehaviour
    {
        public static Stage instance { get; private set; }
        public static event Action<Stage> onStageStartGlobal;
        public SceneDef sceneDef;

        internal static void StartStage(Stage stage)
        {
            instance = stage;
            onStageStartGlobal?.Invoke(stage);
        }
    }

    public class SceneDirector : MonoBehaviour
    {
        public static event Action<SceneDirector> onPrePopulateSceneServer;
        public InteractableSpawnCard teleporterSpawnCard;
        public int monsterCredit;
        public int interactableCredit;

        /// <summary>
        /// No credits are spent here: the stub only raises the event and places the teleporter. The
        /// game's SceneDirector also spends its interactable and monster credits on spawns.
        /// </summary>
        internal void Populate()
        {
            onPrePopulateSceneServer?.Invoke(this);
            if (teleporterSpawnCard)
            {
                DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(teleporterSpawnCard, new DirectorPlacementRule { position = new Vector3(0f, 0f, 60f) }, Run.instance.stageRng));
            }
        }
    }

    /// <summary>
    /// The body is empty, so no monsters spawn over time, unlike with the game's CombatDirector.
    /// </summary>
    public class CombatDirector : MonoBehaviour
    {
    }

    public class DirectorCore : MonoBehaviour
    {
        public static DirectorCore instance { get; private set; }

        private void OnEnable() => instance = this;

        private void OnDisable()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// This stub ignores placementMode, the min and max distance, rng and
        /// ignoreTeamMemberLimit, and every spawn lands exactly at the rule's position. The game's
        /// DirectorCore places Approximate and Random rules on its node graph and can fail to
        /// spawn.
        /// </summary>
        public GameObject TrySpawnObject(DirectorSpawnRequest directorSpawnRequest)
        {
            DirectorPlacementRule rule = directorSpawnRequest.placementRule;
            SpawnCard.SpawnResult result = directorSpawnRequest.spawnCard.Spawn(rule.position, Quaternion.identity, directorSpawnRequest);
            directorSpawnRequest.onSpawnedServer?.Invoke(result);
            return result.spawnedInstance;
        }
    }

    public class DirectorPlacementRule
    {
        public enum PlacementMode
        {
            Direct,
            Approximate,
            Random
        }

        public PlacementMode placementMode;
        public float minDistance;
        public float maxDistance;
        public Vector3 position;
    }

    public class DirectorSpawnRequest
    {
        public SpawnCard spawnCard;
        public DirectorPlacementRule placementRule;
        public Xoroshiro128Plus rng;
        public TeamIndex? teamIndexOverride;
        public bool ignoreTeamMemberLimit;
        public Action<SpawnCard.SpawnResult> onSpawnedServer;

        public DirectorSpawnRequest(SpawnCard spawnCard, DirectorPlacementRule placementRule, Xoroshiro128Plus rng)
        {
            this.spawnCard = spawnCard;
            this.placementRule = placementRule;
            this.rng = rng;
        }
    }

    public class SpawnCard : ScriptableObject
    {
        public struct SpawnResult
        {
            public GameObject spawnedInstance;
        }

        public GameObject prefab;
        public bool sendOverNetwork;

        internal virtual SpawnResult Spawn(Vector3 position, Quaternion rotation, DirectorSpawnRequest request)
        {
            return new SpawnResult { spawnedInstance = UnityEngine.Object.Instantiate(prefab, position, rotation) };
        }
    }

    public class InteractableSpawnCard : SpawnCard
    {
    }

    public class CharacterSpawnCard : SpawnCard
    {
        // A master from the prefab, on the request's team, with its body at the spot.
        internal override SpawnResult Spawn(Vector3 position, Quaternion rotation, DirectorSpawnRequest request)
        {
            SpawnResult result = base.Spawn(position, rotation, request);
            CharacterMaster master = result.spawnedInstance.GetComponent<CharacterMaster>();
            if (request.teamIndexOverride.HasValue)
            {
                master.teamIndex = request.teamIndexOverride.Value;
            }
            master.SpawnBody(position, rotation);
            return result;
        }
    }

    /// <summary>
    /// The xoroshiro128+ generator, seeded through splitmix64.
    /// </summary>
    public class Xoroshiro128Plus
    {
        private ulong state0, state1;

        public Xoroshiro128Plus(ulong seed)
        {
            state0 = SplitMix(ref seed);
            state1 = SplitMix(ref seed);
        }

        private static ulong SplitMix(ref ulong x)
        {
            ulong z = x += 0x9E3779B97F4A7C15UL;
            z = (z ^ z >> 30) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ z >> 27) * 0x94D049BB133111EBUL;
            return z ^ z >> 31;
        }

        public ulong nextUlong
        {
            get
            {
                ulong s0 = state0, s1 = state1, result = s0 + s1;
                s1 ^= s0;
                state0 = (s0 << 24 | s0 >> 40) ^ s1 ^ s1 << 16;
                state1 = s1 << 37 | s1 >> 27;
                return result;
            }
        }

        public uint nextUint => (uint)nextUlong;
    }

    public class CombatSquad : MonoBehaviour
    {
        public readonly List<CharacterMaster> membersList = new List<CharacterMaster>();
        public void AddMember(CharacterMaster memberMaster) => membersList.Add(memberMaster);
    }

    public class BossGroup : MonoBehaviour
    {
        public static event Action<BossGroup> onBossGroupStartServer;
        public static event Action<BossGroup> onBossGroupDefeatedServer;
        public string bestObservedName;
        public string bestObservedSubtitle;
        private bool started, defeated;

        public CombatSquad combatSquad => GetComponent<CombatSquad>();

        private void FixedUpdate()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            bool anyAlive = combatSquad.membersList.Any(m => m && m.GetBody() && m.GetBody().healthComponent.alive);
            if (!started && anyAlive)
            {
                started = true;
                onBossGroupStartServer?.Invoke(this);
            }
            else if (started && !defeated && !anyAlive)
            {
                defeated = true;
                onBossGroupDefeatedServer?.Invoke(this);
            }
        }
    }

    public class ScriptedCombatEncounter : MonoBehaviour
    {
        public struct SpawnInfo
        {
            public SpawnCard spawnCard;
        }

        public bool spawnOnStart;
        public SpawnInfo[] spawns = new SpawnInfo[0];

        private void Start()
        {
            if (!spawnOnStart || !NetworkServer.active)
            {
                return;
            }
            CombatSquad squad = GetComponent<CombatSquad>();
            foreach (SpawnInfo spawn in spawns)
            {
                var request = new DirectorSpawnRequest(spawn.spawnCard, new DirectorPlacementRule { position = transform.position }, Run.instance.stageRng)
                {
                    teamIndexOverride = TeamIndex.Monster,
                    ignoreTeamMemberLimit = true,
                    onSpawnedServer = result => squad.AddMember(result.spawnedInstance.GetComponent<CharacterMaster>())
                };
                DirectorCore.instance.TrySpawnObject(request);
            }
        }
    }

    public class ForcedCamera : MonoBehaviour
    {
        public bool allowUserHud;
        public bool allowUserLook;
        public float entryLerpDuration;
        public float exitLerpDuration;
        public float fovOverride;
    }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        private float age;

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age >= duration)
            {
                Destroy(gameObject);
            }
        }
    }

    public class GenericInteraction : MonoBehaviour
    {
        public string contextToken;
    }

    public class GenericDisplayNameProvider : MonoBehaviour
    {
        public string displayToken;
    }

    public class SceneExitController : MonoBehaviour
    {
        public bool useRunNextStageScene;
        public SceneDef destinationScene;

        // Taking the portal: the run moves on to its destination.
        public void Begin()
        {
            Run.instance.AdvanceStage(useRunNextStageScene ? Run.instance.nextStageScene : destinationScene);
        }
    }

    public class GenericObjectiveProvider : MonoBehaviour
    {
        public string objectiveToken;
        private void OnEnable() => InstanceTracker.Add(this);
        private void OnDisable() => InstanceTracker.Remove(this);
    }

    public static class InstanceTracker
    {
        private static readonly Dictionary<Type, List<object>> instances = new Dictionary<Type, List<object>>();

        private static List<object> Of(Type type)
        {
            if (!instances.TryGetValue(type, out List<object> list))
            {
                instances[type] = list = new List<object>();
            }
            return list;
        }

        public static void Add<T>(T instance) => Of(typeof(T)).Add(instance);
        public static void Remove<T>(T instance) => Of(typeof(T)).Remove(instance);
        public static bool Any<T>() => Of(typeof(T)).Count > 0;
        public static List<T> GetInstancesList<T>() => Of(typeof(T)).Cast<T>().ToList();
    }

    public class EffectComponent : MonoBehaviour
    {
        public string soundName;
        public bool applyScale;
        public EffectIndex effectIndex;
        public bool parentToReferencedTransform;
        public bool positionAtReferencedTransform;
    }

    public class VFXAttributes : MonoBehaviour
    {
        public enum VFXPriority
        {
            Low,
            Medium,
            Always
        }

        public VFXPriority vfxPriority;
    }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
        public float genericFloat;
        public HurtBox hurtBoxReference;
        public void SetHurtBoxReference(HurtBox hurtBox) => hurtBoxReference = hurtBox;
    }

    public static class EffectManager
    {
        // An effect instance at the data's origin; one without a timer of its own goes after 2 s.
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (!effectPrefab)
            {
                return;
            }
            GameObject effect = UnityEngine.Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            if (!effect.GetComponent<DestroyOnTimer>())
            {
                effect.AddComponent<DestroyOnTimer>().duration = Math.Max(2f, effectData.genericFloat);
            }
        }

        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            ModelLocator locator = obj ? obj.GetComponent<ModelLocator>() : null;
            ChildLocator childLocator = locator && locator.modelTransform ? locator.modelTransform.GetComponent<ChildLocator>() : null;
            Transform muzzle = childLocator ? childLocator.FindChild(muzzleName) : null;
            if (muzzle)
            {
                SpawnEffect(effectPrefab, new EffectData { origin = muzzle.position }, transmit);
            }
        }
    }

    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string path) => (T)AssetCatalog.Load(path, typeof(T));
    }

    public static class ViewablesCatalog
    {
        public class Node
        {
            public readonly string name;
            public Node(string name, bool isFolder, Node parent = null) { this.name = name; }
        }
    }
}

namespace RoR2.ExpansionManagement
{
    public class ExpansionDef : ScriptableObject
    {
        public string nameToken;
        public string descriptionToken;
        public Sprite iconSprite;
        public Sprite disabledIconSprite;
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public int baseMaxStock = 1;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd;
        public bool canceledFromSprinting;
        public bool fullRestockOnAssign;
        public InterruptPriority interruptPriority;
        public bool isCombatSkill;
        public bool mustKeyPress;
        public bool cancelSprintingOnActivation;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public Sprite icon;
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
            public ViewablesCatalog.Node viewableNode;
        }

        public Variant[] variants = new Variant[0];
    }
}

namespace RoR2.CharacterAI
{
    public class AISkillDriver : MonoBehaviour
    {
        public enum ButtonPressType { Hold, Abstain }
        public enum TargetType { CurrentEnemy }
        public enum MovementType { Stop }
        public enum AimType { None, AtMoveTarget }

        public string customName;
        public SkillSlot skillSlot = SkillSlot.None;
        public bool requireSkillReady;
        public float minDistance;
        public float maxDistance = float.PositiveInfinity;
        public float minUserHealthFraction = float.NegativeInfinity;
        public float maxUserHealthFraction = float.PositiveInfinity;
        public TargetType moveTargetType;
        public MovementType movementType;
        public float moveInputScale = 1f;
        public AimType aimType;
        public bool ignoreNodeGraph;
        public ButtonPressType buttonPressType;
        public float driverUpdateTimerOverride = -1f;
        public bool resetCurrentEnemyOnNextDriverSelection;
        public bool selectionRequiresTargetLoS;
        public AISkillDriver nextHighPriorityOverride;
    }

    /// <summary>
    /// Each step: aims at the nearest foe, and executes the skill of the chained override or else
    /// of the first driver whose skill, health fraction and distance admit it.
    /// </summary>
    public class BaseAI : MonoBehaviour
    {
        private AISkillDriver lastDriver;

        /// <summary>
        /// The AI only aims and fires. It never reads movementType, moveInputScale, buttonPressType
        /// or the driver's other movement and timing fields, unlike the game's BaseAI, which also
        /// steers the body.
        /// </summary>
        private void FixedUpdate()
        {
            CharacterMaster master = GetComponent<CharacterMaster>();
            CharacterBody body = master ? master.GetBody() : null;
            if (!NetworkServer.active || !body || !body.healthComponent.alive)
            {
                return;
            }
            HurtBox target = new BullseyeSearch
            {
                searchOrigin = body.transform.position,
                teamMaskFilter = TeamMask.AllExcept(master.teamIndex),
                sortMode = BullseyeSearch.SortMode.Distance
            }.RefreshCandidates().GetResults().FirstOrDefault();
            if (!target)
            {
                return;
            }
            float distance = Vector3.Distance(body.transform.position, target.transform.position);
            InputBankTest input = body.GetComponent<InputBankTest>();
            if (input)
            {
                input.aimDirection = (target.transform.position - input.aimOrigin).normalized;
            }
            AISkillDriver driver = lastDriver && Admits(lastDriver.nextHighPriorityOverride, body, distance)
                ? lastDriver.nextHighPriorityOverride
                : GetComponents<AISkillDriver>().FirstOrDefault(d => Admits(d, body, distance));
            GenericSkill skill = driver ? body.skillLocator.GetSkill(driver.skillSlot) : null;
            if (skill && skill.ExecuteIfReady())
            {
                lastDriver = driver;
            }
        }

        private static bool Admits(AISkillDriver driver, CharacterBody body, float distance)
        {
            if (!driver)
            {
                return false;
            }
            GenericSkill skill = body.skillLocator ? body.skillLocator.GetSkill(driver.skillSlot) : null;
            float fraction = body.healthComponent.combinedHealthFraction;
            return skill && (!driver.requireSkillReady || skill.IsReady())
                && fraction <= driver.maxUserHealthFraction && fraction >= driver.minUserHealthFraction
                && distance >= driver.minDistance && distance <= driver.maxDistance;
        }
    }
}

namespace RoR2.Networking
{
    public static class NetworkManagerSystem
    {
    }
}

namespace RoR2.Audio
{
    public static class EntitySoundManager
    {
    }
}

namespace RoR2.Stats
{
    public static class StatManager
    {
    }
}

namespace RoR2.UI
{
    public static class HUD
    {
    }
}

namespace HG
{
    public static class ArrayUtils
    {
    }
}

namespace ThreeEyedGames
{
    public class Decal : MonoBehaviour
    {
        public Material Material;
    }
}

/// <summary>
/// The sound engine: posting an event hands out a playing id, which stays in playingEvents until
/// it is stopped.
/// </summary>
public static class AkSoundEngine
{
    public static readonly Dictionary<uint, uint> playingEvents = new Dictionary<uint, uint>();
    private static uint lastPlayingId;

    /// <summary>
    /// No sound plays here, and an id leaves playingEvents only through StopPlayingID. In Wwise a
    /// playing id also ends when its event finishes.
    /// </summary>
    public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID)
    {
        playingEvents[++lastPlayingId] = in_eventID;
        return lastPlayingId;
    }

    public static void StopPlayingID(uint in_playingID) => playingEvents.Remove(in_playingID);
}
