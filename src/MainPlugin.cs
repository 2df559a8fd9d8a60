/*
 * Builds the custom prefabs for a boss fight when the plugin loads: an oversized void barnacle
 * boss with its own master and AI drivers, a still crystal tower body and master, a cloned
 * infestor with a replacement skill, and a mini barnacle master. Awake binds every config entry
 * first, because the builders read each entry's Value while they fill in bodies and skill defs. It
 * then runs asset loading, boss and tower construction, state registration, further prefabs, skill
 * wiring and hooks in that order. The boss and the tower start as clones of the game's void
 * barnacle body and master, loaded synchronously through Addressables, and then have components
 * stripped, replaced or added. The results go into internal static fields that the whole assembly
 * shares.
 */
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SVoidBarnacle
{
    /// <summary>
    /// R2API must load before this plugin. The compatibility attribute makes every player in a
    /// session run this mod at the same version as everyone else.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MODUID, MODNAME, VERSION)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    public class MainPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// These constants identify the plugin to BepInEx. Because VERSION is the version the
        /// plugin declares, changing it changes what the strict version check compares between
        /// players.
        /// </summary>
        public const string MODUID = "com.Garterio.SuperBarnacle";
        public const string MODNAME = "SuperBarnacle";
        public const string VERSION = "1.2.0";

        public const string SURVIVORNAME = "SuperVoidBarnacle"; //This is what the namekey is for
        public const string SURVIVORNAMEKEY = "SUPERBARNACLE"; //Uppercase is recommended for this

        /// <summary>
        /// The tower's language tokens in CreateTowerPrefab follow this key's KEY_NAME and
        /// KEY_SUBTITLE pattern, but they are written out as literals rather than built from it.
        /// </summary>
        public const string TOWERNAME = "VoidTower";
        public const string TOWERNAMEKEY = "VOIDTOWER";
        

        // Unity Bundle
        internal static GameObject characterPrefab;
        /// <summary>
        /// Each master prefab is built in Awake. master spawns the boss body, towermaster the tower
        /// body and infestormaster the cloned infestor body. minimaster is a barnacle master clone
        /// whose primary drivers are retuned but whose body prefab is left as the game's own.
        /// </summary>
        internal static GameObject master;
        /// <summary>
        /// Built in CreateTowerPrefab and assigned as towermaster's body, so both must come from
        /// the same build.
        /// </summary>
        internal static GameObject towerPrefab;
        internal static GameObject towermaster;
        internal static GameObject minimaster;
        internal static GameObject infestormaster;

        internal static uint playingMusic;
        internal static uint Play_SVB_BossMusic = 755408284;
        internal static bool disableMusic = false;

        // Stats for all the skills/attacks we get

        protected internal static ConfigEntry<float> maxHP;
        /// <summary>
        /// Each stat pair is a base value plus a per-level increment that the game adds once for
        /// each level above 1. The defaults of 3000 and 1000 therefore give a level 5 boss 3000 + 4
        /// × 1000 = 7000 max HP, before any item or difficulty effects.
        /// </summary>
        protected internal static ConfigEntry<float> lvlHP;

        protected internal static ConfigEntry<float> baseRegen;
        protected internal static ConfigEntry<float> lvlRegen;

        protected internal static ConfigEntry<float> baseDMG;
        protected internal static ConfigEntry<float> lvlDMG;

        protected internal static ConfigEntry<float> baseAtkSPD;
        protected internal static ConfigEntry<float> lvlAtkSPD;

        protected internal static ConfigEntry<float> baseCrit;
        protected internal static ConfigEntry<float> lvlCrit;

        protected internal static ConfigEntry<float> baseArmor;
        protected internal static ConfigEntry<float> lvlArmor;


        // Skill cooldowns
        protected internal static ConfigEntry<float> primaryCD;
        protected internal static ConfigEntry<float> primaryDuration;
        protected internal static ConfigEntry<float> primarySpeed;
        protected internal static ConfigEntry<float> primaryDMG;


        protected internal static ConfigEntry<float> secondaryCD;
        protected internal static ConfigEntry<float> secondaryDMG;

        protected internal static ConfigEntry<float> specialCD;
        protected internal static ConfigEntry<float> pullCoefficient;
        protected internal static ConfigEntry<float> pullRadius;


        protected internal static ConfigEntry<float> secondarySpeed;

        protected internal static ConfigEntry<float> miniSpawnDelay;
        protected internal static ConfigEntry<int> miniSpawnCount;


        /// <summary>
        /// This is an absolute local scale given to the boss's model base, not a multiplier. The
        /// default 50, 50, 49 replaces whatever scale the cloned barnacle model base had.
        /// </summary>
        protected internal static ConfigEntry<Vector3> sizeScale;

        protected internal static ConfigEntry<float> towermaxHP;
        protected internal static ConfigEntry<float> towerlvlHP;

        protected internal static ConfigEntry<float> towerbaseRegen;
        protected internal static ConfigEntry<float> towerlvlRegen;

        protected internal static ConfigEntry<float> towerbaseArmor;
        protected internal static ConfigEntry<float> towerlvlArmor;


        protected internal static ConfigEntry<int> stageClearCount;

        /// <summary>
        /// Each flag decides whether SkillSetup builds that slot on the boss. enableSecondary also
        /// decides which AI driver the boss's primary drivers hand off to in CreateBossPrefab.
        /// </summary>
        protected internal static ConfigEntry<bool> enablePrimary;
        protected internal static ConfigEntry<bool> enableSecondary;
        protected internal static ConfigEntry<bool> enableSpecial;

        // Color For random stuff
        private static readonly Color characterColor = new Color(0.7f, 0.7f, 0.7f);

        /// <summary>
        /// Unity calls this once when the plugin component starts. Everything below runs
        /// synchronously at load time, including the WaitForCompletion calls on every Addressables
        /// load in the builders.
        /// </summary>
        private void Awake()
        {
            //Config 
            {
                // Each Bind uses the readable name as the section and Value as the key, so every
                // setting appears in the config file as its own section with one entry. A value
                // already saved in the file takes precedence over the default given here. Entries
                // are read only while the prefabs are built, so later edits don't change prefabs
                // that already exist.
                maxHP = Config.Bind("Base Max HP", "Value", 3000f, new ConfigDescription(""));
                lvlHP = Config.Bind("Level HP", "Value", 1000f, new ConfigDescription(""));
               
                baseRegen = Config.Bind("Base HP Regen", "Value", 0f, new ConfigDescription(""));
                lvlRegen = Config.Bind("Level HP Regen", "Value", 0f, new ConfigDescription(""));

                baseDMG = Config.Bind("Base Damage", "Value", 10f, new ConfigDescription(""));
                lvlDMG = Config.Bind("Level Damage", "Value", 2.5f, new ConfigDescription(""));

                baseAtkSPD = Config.Bind("Base Attack Speed", "Value", 0.5f, new ConfigDescription(""));
                lvlAtkSPD = Config.Bind("Level Attack Speed", "Value", 0f, new ConfigDescription(""));

                baseCrit = Config.Bind("Base Crit Chance", "Value", 0f, new ConfigDescription(""));
                lvlCrit = Config.Bind("Level Crit Chance", "Value", 0f, new ConfigDescription(""));

                baseArmor = Config.Bind("Base Armor", "Value", 40f, new ConfigDescription(""));
                lvlArmor = Config.Bind("Level Armor", "Value", 25f, new ConfigDescription(""));

                primaryCD = Config.Bind("Giant Homing Void Ball Skill Cooldown", "Value", 4f, new ConfigDescription(""));
                primaryDuration = Config.Bind("Giant Homing Void Ball Projectile Duration", "Value", 18f, new ConfigDescription(""));
                primarySpeed = Config.Bind("Giant Homing Void Ball Projectile Speed", "Value", 15f, new ConfigDescription(""));
                primaryDMG = Config.Bind("Giant Homing Void Ball Projectile Damage Multiplier", "Value", 1f, new ConfigDescription("Multiplier for character damage"));

                secondaryCD = Config.Bind("Acid Pool and Vermin Skill Cooldown", "Value", 12f, new ConfigDescription(""));
                secondarySpeed = Config.Bind("Acid Pool and Vermin Projectile Speed", "Value", 12f, new ConfigDescription(""));
                secondaryDMG = Config.Bind("Acid Pool and Vermin Projectile Damage Multiplier", "Value", 1f, new ConfigDescription("Multiplier for character damage"));

                specialCD = Config.Bind("Larva Spinjumping Skill Cooldown", "Value", 30f, new ConfigDescription(""));

                miniSpawnDelay = Config.Bind("Mini Barnacle Spawn Delay", "Value", 30f, new ConfigDescription(""));
                miniSpawnCount = Config.Bind("Mini Barnacle Spawn Count Per Player", "Value", 4, new ConfigDescription(""));

                pullCoefficient = Config.Bind("SVB On Death Pull Strength", "Value", 30f, new ConfigDescription(""));
                pullRadius = Config.Bind("SVB On Death Pull Radius", "Value", 200f, new ConfigDescription(""));

                sizeScale = Config.Bind("Size Scale", "Value", new Vector3(50, 50, 49), new ConfigDescription(""));

                stageClearCount = Config.Bind("Required Stage Clear Count for Portal Spawn", "Value", 3, new ConfigDescription("Portal will spawn every loop after this many stages are completed."));

                towermaxHP = Config.Bind("Void Tower Base Max HP", "Value", 1500f, new ConfigDescription(""));
                towerlvlHP = Config.Bind("Void Tower Level HP", "Value", 300f, new ConfigDescription(""));

                towerbaseRegen = Config.Bind("Void Tower Base HP Regen", "Value", 0f, new ConfigDescription(""));
                towerlvlRegen = Config.Bind("Void Tower Level HP Regen", "Value", 0f, new ConfigDescription(""));

                towerbaseArmor = Config.Bind("Void Tower Base Armor", "Value", 10f, new ConfigDescription(""));
                towerlvlArmor = Config.Bind("Void Tower Level Armor", "Value", 0f, new ConfigDescription(""));

                enablePrimary = Config.Bind("Enable SVB Void Ball Skill", "Value", true, new ConfigDescription(""));
                enableSecondary = Config.Bind("Enable SVB Homing Acid Pool Skill", "Value", true, new ConfigDescription(""));
                enableSpecial = Config.Bind("Enable SVB Larva Spinjump Spawn Skill", "Value", true, new ConfigDescription(""));
            }

            // Init Assets
            Assets.PopulateAssets();
            // Create Prefab
            CreateBossPrefab();
            // The tower is built after the boss, and both are built before SkillSetup. SkillSetup
            // strips and rebuilds the GenericSkill components on characterPrefab, so it would fail
            // if CreateBossPrefab had not already set that field.
            CreateTowerPrefab();
            RegisterStates();
            Prefabs.CreatePrefabs();
            SkillSetup();
            Hook.Hooks();
        }

        /// <summary>
        /// Despite its name, this builds three things. First an infestor master and body pair with
        /// a replacement primary skill, then a mini barnacle master, then the tower body and its
        /// master. Each clone is passed to ContentAddition so the game's catalogs include it.
        /// </summary>
        internal static void CreateTowerPrefab()
        {
            //minion body setup
            infestormaster = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/EliteVoid/VoidInfestorMaster.prefab").WaitForCompletion(), "BeegInfestorMaster");

            // The cloned body's model base is reset to unit scale. The cloned master is pointed at
            // this body further down; otherwise the master clone would still spawn the game's
            // original infestor.
            var voidInfestBody = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/EliteVoid/VoidInfestorBody.prefab").WaitForCompletion(), "BeegInfestorBody");
            voidInfestBody.GetComponent<ModelLocator>().modelBaseTransform.localScale = Vector3.one;

            // These rewards differ from the boss's: addition is true here but false on the boss,
            // and the gold and experience values are smaller.
            var setRewardsInf = voidInfestBody.AddComponent<SetRewards>();
            setRewardsInf.addition = true;
            setRewardsInf.baseGold = 7;
            setRewardsInf.baseExp = 5;


            //infestskill def
            var skillDef = ScriptableObject.CreateInstance<SkillDef>();
            // The skill runs FixedInfest on the state machine named Body, not on the Weapon
            // machine the boss skills use. fullRestockOnAssign gives it its single stock as soon
            // as it is assigned, and because beginSkillCooldownOnSkillEnd is false the 5 second
            // recharge counts from activation.
            skillDef.activationState = new SerializableEntityStateType(typeof(FixedInfest));
            skillDef.activationStateMachineName = "Body";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5f;
            skillDef.beginSkillCooldownOnSkillEnd = false;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Skill;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = null;
            skillDef.skillName = "BEEGInfest";

            // Registering the state type lets the state catalog resolve FixedInfest when the skill
            // def activates it.
            ContentAddition.AddEntityState<FixedInfest>(out _);


            ContentAddition.AddSkillDef(skillDef);

            //setup skill in skilllocator
            var kit = voidInfestBody.GetComponent<SkillLocator>();

            var family = ScriptableObject.CreateInstance<SkillFamily>();
            family.variants = new SkillFamily.Variant[1];
            // skillFamily has no public setter, so reflection writes a new family into the private
            // _skillFamily field of the body's existing primary GenericSkill. The family's
            // variants array has exactly one slot, and that slot is filled through the family read
            // back from the property.
            Reflection.SetFieldValue<SkillFamily>(kit.primary, "_skillFamily", family);
            var primaryTarget = kit.primary.skillFamily;
            primaryTarget.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            // The family is registered separately from the skill def so the catalogs hold both.
            ContentAddition.AddSkillFamily(primaryTarget);



            ContentAddition.AddBody(voidInfestBody);

            // This points the cloned master at the cloned body, so spawning this master brings up
            // the retuned infestor with its replaced primary.
            infestormaster.GetComponent<CharacterMaster>().bodyPrefab = voidInfestBody;
            //add to contentpack
            ContentAddition.AddMaster(infestormaster);

            //add mini master barnacle
            minimaster = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleMaster.prefab").WaitForCompletion(), "MiniBarnacleMaster");
            // Every driver on the mini master that uses the primary slot gets a 200 unit range,
            // while drivers for other slots keep their cloned values. The truthiness check skips
            // any driver component Unity reports as destroyed.
            var ai = minimaster.GetComponents<AISkillDriver>();
            for (int i = 0; i < ai.Length; i++)
            {
                if (ai[i] && ai[i].skillSlot == SkillSlot.Primary)
                {
                    ai[i].maxDistance = 200f;
                    ai[i].buttonPressType = AISkillDriver.ButtonPressType.Abstain;
                }
            }
            ContentAddition.AddMaster(minimaster);


     
            LanguageAPI.Add("VOIDTOWER_NAME", "Void Tower");
            LanguageAPI.Add("VOIDTOWER_SUBTITLE", "");
            //create copy of void barnacle body
            towerPrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleBody.prefab").WaitForCompletion(),"VoidTowerBody");
            // Rotation and scale are reset on the clone root, so the cube model and beams below
            // take their orientation and size only from the values set on them.
            towerPrefab.transform.rotation = Quaternion.identity;
            towerPrefab.transform.localScale = Vector3.one;
            towerPrefab.AddComponent<TowerSetup>();
            // Removing SetStateOnHurt keeps hits from pushing the tower into stun, freeze or shock
            // states.
            Destroy(towerPrefab.GetComponent<SetStateOnHurt>());

            // hide model base as we inject our own
            Destroy(towerPrefab.transform.Find("ModelBase").gameObject);


            // The mission manager is added after TowerSetup, onto the same root object, before any
            // of the skill and model changes below.
            towerPrefab.AddComponent<VoidTowerMissionManager>();


            // destroy voidbarnacle genericskills
            foreach (GenericSkill gSkill in towerPrefab.GetComponentsInChildren<GenericSkill>())
            {
                // DestroyImmediate removes each skill at once, so component lookups later in this
                // setup no longer return it; plain Destroy would only take effect at the end of
                // the frame. This leaves the tower with no skills at all.
                GameObject.DestroyImmediate(gSkill);
            }

            //set idle state for its own EntityStateMachine
            var entityState = towerPrefab.GetComponents<EntityStateMachine>();

            for (int i = 0; i < entityState.Length; i++)
            {
                // Only the state machine named Body gets GenericCharacterMain as its starting
                // state. Every other machine on the clone keeps the initial state it was cloned
                // with.
                if (entityState[i] && entityState[i].customName == "Body")
                {
                    entityState[i].initialStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
                }
               
            }

            //Model visual for void tower, a tall void crystal
            var voidModel = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // The cube becomes the tower's model. A 270 degree turn about X maps the cube's local
            // (0,0,1) to world (0,1,0), so children that are offset and stretched along local Z
            // stand vertically. The scale of 5 multiplies every child offset and size.
            voidModel.transform.parent = towerPrefab.transform;
            voidModel.transform.localRotation = Quaternion.Euler(270, 0, 0);
            voidModel.transform.localScale = new Vector3(5, 5, 5);

            var material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/voidstage/matVoidCrystal.mat").WaitForCompletion();
            var meshRenderer = voidModel.GetComponent<MeshRenderer>();
            meshRenderer.material = material;
            voidModel.layer = 12;
            //copy random printcontroller, we dont want to 2 print controllers
            Utils.CopyComponent<PrintController>(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidRaidCrab/MiniVoidRaidCrabBodyBase.prefab").WaitForCompletion().GetComponent<ModelLocator>().modelTransform.GetComponent<PrintController>(), voidModel);

           

           //Cool topwards beam of light hurtbox indicator
            var beamVisual = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // The beam is centred 6 local units along Z and is 12 long, so it spans local Z from 0
            // to 12, which under the parent's scale of 5 is 0 to 60 world units above the cube's
            // centre. Its renderer is destroyed, so only its box collider remains, as an invisible
            // hit target.
            beamVisual.transform.SetParent(voidModel.transform);
            beamVisual.transform.localPosition = new Vector3(0,0,6);
            beamVisual.transform.localRotation = Quaternion.identity;
            beamVisual.transform.localScale = new Vector3(5.8f, 1.8f, 12f);
            Destroy(beamVisual.GetComponent<MeshRenderer>());
            
            var beamVisualCollider = beamVisual.GetComponent<BoxCollider>();
            // The collider is solid rather than a trigger, and clearing material removes any
            // physics material it had.
            beamVisualCollider.isTrigger = false;
            beamVisualCollider.material = null;
            
            beamVisual.layer = 12;
            // The group sits on the cube, which the ModelLocator uses as its model transform
            // below. It holds exactly one hurtbox: indexInGroup 0 matches that box's position in
            // the array, the box is also the main hurtbox, and bullseyeCount 1 matches the single
            // box with isBullseye set.
            var hurtboxGroup = voidModel.AddComponent<HurtBoxGroup>();

            var beamHurt = beamVisual.AddComponent<HurtBox>();

            beamHurt.teamIndex = TeamIndex.Monster;
            // Damage that lands on the beam is applied to the tower body's HealthComponent.
            beamHurt.healthComponent = towerPrefab.GetComponent<HealthComponent>();
            beamHurt.isBullseye = true;
            beamHurt.damageModifier = HurtBox.DamageModifier.Normal;
            beamHurt.hurtBoxGroup = hurtboxGroup;
            beamHurt.indexInGroup = 0;

            hurtboxGroup.hurtBoxes = new HurtBox[] { beamHurt };
            hurtboxGroup.mainHurtBox = beamHurt;
            hurtboxGroup.bullseyeCount = 1;

            // This is the visible beam, drawn with a shield-stars material and centred on the
            // cube. At 25 units long along local Z it spans local -12.5 to 12.5, which is world
            // -62.5 to 62.5 about the cube's centre. No HurtBox is attached to it.
            var innerBeam = GameObject.CreatePrimitive(PrimitiveType.Cube);
            innerBeam.transform.SetParent(voidModel.transform);
            innerBeam.transform.localPosition = Vector3.zero;
            innerBeam.transform.localRotation = Quaternion.identity;
            innerBeam.transform.localScale = new Vector3(5.8f, 1.8f, 25f);
            innerBeam.GetComponent<MeshRenderer>().material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/BearVoid/matBearVoidShieldStars.mat").WaitForCompletion();



            //overwrite modeltransform
            var modellocator = towerPrefab.GetComponent<ModelLocator>();
            // modelTransform now points at the cube. modelBaseTransform is cleared because the
            // ModelBase object it referred to was destroyed earlier in this method.
            modellocator.modelTransform = voidModel.transform;
            modellocator.modelBaseTransform = null;
            modellocator.dontReleaseModelOnDeath = false;
            modellocator.autoUpdateModelTransform = true;
            modellocator.dontDetatchFromParent = true;
            modellocator.noCorpse = true;
            modellocator.normalizeToFloor = false;
            modellocator.preserveModel = false;
            
            
            //set tower stats and behaviors
            var towerBody = towerPrefab.GetComponent<CharacterBody>();
            towerBody.name = "VoidTowerBody";
            towerBody.baseNameToken = "VOIDTOWER_NAME";
            towerBody.subtitleNameToken = "VOIDTOWER_SUBTITLE";
            // The tower has the same immunity flags and hull class as the boss. Its health, regen
            // and armor come from the tower config entries, which follow the same base plus
            // per-level rule as the boss stats.
            towerBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes | CharacterBody.BodyFlags.HasBackstabImmunity | CharacterBody.BodyFlags.Void | CharacterBody.BodyFlags.ImmuneToVoidDeath;
            towerBody.hullClassification = HullClassification.BeetleQueen;

            towerBody.baseMaxHealth = towermaxHP.Value;
            towerBody.levelMaxHealth = towerlvlHP.Value;

            towerBody.baseRegen = towerbaseRegen.Value;
            towerBody.levelRegen = towerlvlRegen.Value;

            // Damage, attack speed and crit are all zero, matching a body that was left with no
            // skills above.
            towerBody.baseDamage = 0f;
            towerBody.levelDamage = 0f;

            towerBody.baseAttackSpeed = 0f;
            towerBody.levelAttackSpeed = 0f;

            towerBody.baseCrit = 0f;
            towerBody.levelCrit = 0f;

            towerBody.baseArmor = towerbaseArmor.Value;
            towerBody.levelArmor = towerlvlArmor.Value;


            // When the tower dies it enters VoidTowerDeathState rather than the barnacle's own
            // death state.
            towerPrefab.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(VoidTowerDeathState));

            ContentAddition.AddBody(towerPrefab);

            // This is a fresh clone of the barnacle master. Only its bodyPrefab changes, so it
            // keeps the barnacle's AI drivers unchanged.
            towermaster = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleMaster.prefab").WaitForCompletion(), "VoidTowerMaster");
            var towerMaster = towermaster.GetComponent<CharacterMaster>();
            towerMaster.bodyPrefab = towerPrefab;

            ContentAddition.AddMaster(towermaster);
           

        }
        /// <summary>
        /// Builds the boss body and its master. Stats are copied from config here, so the body's
        /// numbers stay fixed for the rest of the session. Besides the boss's own name tokens, a
        /// second token pair under the SUPERITMOON key is registered.
        /// </summary>
        internal static void CreateBossPrefab()
        {
            LanguageAPI.Add("SUPERBARNACLE_NAME", "Super Void Barnacle");
            LanguageAPI.Add("SUPERBARNACLE_SUBTITLE", "Mother of all Parasites");
            LanguageAPI.Add("SUPERITMOON_NAME", "Void Hive");
            LanguageAPI.Add("SUPERITMOON_SUBTITLE", "The Infested Citadel");
            
            //main void barnacle body
            characterPrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleBody.prefab").WaitForCompletion(), "SuperVoidBarnacleBody", true);

            var setRewards = characterPrefab.AddComponent<SetRewards>();
            setRewards.addition = false;
            setRewards.baseGold = 30;
            setRewards.baseExp = 20;
            //remove setstateonhurt because many attack should not get interuppted.
            Destroy(characterPrefab.GetComponent<SetStateOnHurt>());
            // The clone root's position and rotation are zeroed. The boss's size is applied to the
            // model base below, not to this root.
            characterPrefab.transform.localPosition = Vector3.zero;
            characterPrefab.transform.localRotation = Quaternion.identity;

         
         

            characterPrefab.AddComponent<BossInvincibilityRemover>(); //need this for DoT-ing as infinite 1hp won't proc unless 100% resist.

            //setting character body
            var charBody = characterPrefab.GetComponent<CharacterBody>();
            charBody.name = "SuperVoidBarnacleBody";
            charBody.baseNameToken = "SUPERBARNACLE_NAME";
            charBody.subtitleNameToken = "SUPERBARNACLE_SUBTITLE";
            // ImmuneToExecutes and HasBackstabImmunity block execute and backstab effects, and
            // ImmuneToVoidDeath keeps void-death effects from killing the boss outright. The
            // BeetleQueen hull is the game's largest pathing size.
            charBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes | CharacterBody.BodyFlags.HasBackstabImmunity | CharacterBody.BodyFlags.Void | CharacterBody.BodyFlags.ImmuneToVoidDeath;
            charBody.hullClassification = HullClassification.BeetleQueen;

            // The same base plus per-level rule applies to every stat. With the defaults, armor is
            // 40 at level 1 and 40 + 3 × 25 = 115 at level 4.
            charBody.baseMaxHealth = maxHP.Value;
            charBody.levelMaxHealth = lvlHP.Value;

            charBody.baseRegen = baseRegen.Value;
            charBody.levelRegen = lvlRegen.Value;

            charBody.baseDamage = baseDMG.Value;
            charBody.levelDamage = lvlDMG.Value;

            charBody.baseAttackSpeed = baseAtkSPD.Value;
            charBody.levelAttackSpeed = lvlAtkSPD.Value;

            charBody.baseCrit = baseCrit.Value;
            charBody.levelCrit = lvlCrit.Value;

            charBody.baseArmor = baseArmor.Value;
            charBody.levelArmor = lvlArmor.Value;

            HurtBoxGroup hurtBoxGroup = null;


            //set barnacle size and rot
            ModelLocator modelLocator = characterPrefab.GetComponent<ModelLocator>();

            // Both checks guard the scale change. If either the locator or the base transform is
            // missing, the size is never applied and hurtBoxGroup stays null, and that null is
            // then handed to every AddHurtbox call below.
            if (modelLocator && modelLocator.modelBaseTransform)
            {
                modelLocator.modelBaseTransform.localScale = sizeScale.Value;

                // A model base that exists without a model transform still gets its scale, but it
                // also leaves hurtBoxGroup null.
                if (modelLocator.modelTransform)
                {
                    hurtBoxGroup = modelLocator.modelTransform.GetComponent<HurtBoxGroup>();
                }

            }
            
            
            
            // PortalOrigin is looked up on the first ChildLocator found on the prefab or its
            // children. If either the locator or that child is missing, no mouth markers or extra
            // hurtboxes are added.
            ChildLocator childLocator = characterPrefab.GetComponentInChildren<ChildLocator>();
            if (childLocator)
            {
                var portalOrigin = childLocator.FindChild("PortalOrigin");
                if (portalOrigin)
                {
                    //Added death Mouth "portals"
                    var spawnDeath1 = new GameObject("mouthSpawn");
                    // Nine empty markers, all named mouthSpawn, are parented to PortalOrigin, so
                    // their positions are in its local space. Because they share one name, any
                    // lookup by that name under PortalOrigin finds all nine.
                    spawnDeath1.transform.SetParent(portalOrigin);
                    spawnDeath1.transform.localPosition = new Vector3(0.7263925f, 0.8134336f, 0.2670172f);

                    var spawnDeath2 = new GameObject("mouthSpawn");
                    spawnDeath2.transform.SetParent(portalOrigin);
                    spawnDeath2.transform.localPosition = new Vector3(0.8766145f, 0.8521273f, -0.2129541f);

                    var spawnDeath3 = new GameObject("mouthSpawn");
                    spawnDeath3.transform.SetParent(portalOrigin);
                    spawnDeath3.transform.localPosition = new Vector3(0.316804f, 0.7900192f, -0.7593877f);

                    var spawnDeath4 = new GameObject("mouthSpawn");
                    spawnDeath4.transform.SetParent(portalOrigin);
                    spawnDeath4.transform.localPosition = new Vector3(-0.04176385f, 0.8765186f, -0.9469537f);

                    var spawnDeath5 = new GameObject("mouthSpawn");
                    spawnDeath5.transform.SetParent(portalOrigin);
                    spawnDeath5.transform.localPosition = new Vector3(-0.8041979f, 0.768175f, -0.6256858f);

                    var spawnDeath6 = new GameObject("mouthSpawn");
                    spawnDeath6.transform.SetParent(portalOrigin);
                    spawnDeath6.transform.localPosition = new Vector3(-0.8672175f, 0.5530761f, -0.05212906f);

                    var spawnDeath7 = new GameObject("mouthSpawn");
                    spawnDeath7.transform.SetParent(portalOrigin);
                    spawnDeath7.transform.localPosition = new Vector3(-0.8672175f, 0.7237961f, 0.5526024f);

                    var spawnDeath8 = new GameObject("mouthSpawn");
                    spawnDeath8.transform.SetParent(portalOrigin);
                    spawnDeath8.transform.localPosition = new Vector3(-0.1852553f, 0.509453f, 1.05058f);

                    var spawnDeath9 = new GameObject("mouthSpawn");
                    spawnDeath9.transform.SetParent(portalOrigin);
                    spawnDeath9.transform.localPosition = new Vector3(0.1596387f, 0.7751141f, 0.9639338f);

                    // Eight hurtboxes share the height 0.08211017 and sit about 1.3 to 1.75 local
                    // units from PortalOrigin, forming a ring around it. Each one is tied to the
                    // boss's HealthComponent and to the group found above.
                    Utils.AddHurtbox(portalOrigin, hurtBoxGroup, characterPrefab.GetComponent<HealthComponent>(), new Vector3(1.517292f, 0.08211017f, 0.1541981f));
                    Utils.AddHurtbox(portalOrigin, hurtBoxGroup, characterPrefab.GetComponent<HealthComponent>(), new Vector3(1.207339f, 0.08211017f, 0.9196954f));
                    Utils.AddHurtbox(portalOrigin, hurtBoxGroup, characterPrefab.GetComponent<HealthComponent>(), new Vector3(-0.04114596f, 0.08211017f, 1.745282f));
                    Utils.AddHurtbox(portalOrigin, hurtBoxGroup, characterPrefab.GetComponent<HealthComponent>(), new Vector3(-0.912486f, 0.08211017f, 1.26392f));
                    Utils.AddHurtbox(portalOrigin, hurtBoxGroup, characterPrefab.GetComponent<HealthComponent>(), new Vector3(-1.4925f, 0.08211017f, 0.07332218f));
                    Utils.AddHurtbox(portalOrigin, hurtBoxGroup, characterPrefab.GetComponent<HealthComponent>(), new Vector3(-0.8583502f, 0.08211017f, -1.073158f));
                    Utils.AddHurtbox(portalOrigin, hurtBoxGroup, characterPrefab.GetComponent<HealthComponent>(), new Vector3(-0.008360859f, 0.08211017f, -1.555371f));
                    Utils.AddHurtbox(portalOrigin, hurtBoxGroup, characterPrefab.GetComponent<HealthComponent>(), new Vector3(0.881694f, 0.08211017f, -0.9847349f));
                }
            }
            
            //change death state
            characterPrefab.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(DeathState));
            // Registers the custom death state type so the state catalog can resolve the death
            // state set just above.
            ContentAddition.AddEntityState<DeathState>(out _);
            
            ContentAddition.AddBody(characterPrefab);

            //Master setup
            master = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleMaster.prefab").WaitForCompletion(), "SuperVoidBarnacleMaster");
            var characterMaster = master.GetComponent<CharacterMaster>();
            characterMaster.bodyPrefab = characterPrefab;

            //Secondary ward drop ai
            var wardAi = master.AddComponent<AISkillDriver>();
            wardAi.customName = "SpawnWards";
            wardAi.requireSkillReady = true;
            wardAi.skillSlot = SkillSlot.Secondary;
            wardAi.minDistance = 0f;
            wardAi.maxDistance = 300f;
            wardAi.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            wardAi.movementType = AISkillDriver.MovementType.Stop;
            wardAi.moveInputScale = 1f;
            wardAi.aimType = AISkillDriver.AimType.AtMoveTarget;
            wardAi.ignoreNodeGraph = true;
            wardAi.buttonPressType = AISkillDriver.ButtonPressType.Abstain;
            wardAi.driverUpdateTimerOverride = -1f;
            wardAi.resetCurrentEnemyOnNextDriverSelection = true;
            wardAi.selectionRequiresTargetLoS = true;

            //Scream driver for acid pool and vermin spawn
            var screamSummonDriver = master.AddComponent<AISkillDriver>();
            screamSummonDriver.customName = "SummonEggs";
            screamSummonDriver.requireSkillReady = true;
            screamSummonDriver.skillSlot = SkillSlot.Special;
            // The special driver can be selected only when the boss is at or below 75 percent
            // health. With the default base of 3000 at level 1, that means 2250 HP or less.
            screamSummonDriver.maxUserHealthFraction = 0.75f;
            screamSummonDriver.minDistance = 0f;
            screamSummonDriver.maxDistance = 300f;
            screamSummonDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            screamSummonDriver.movementType = AISkillDriver.MovementType.Stop;
            screamSummonDriver.moveInputScale = 1f;
            screamSummonDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            screamSummonDriver.ignoreNodeGraph = true;
            screamSummonDriver.buttonPressType = AISkillDriver.ButtonPressType.Abstain;
            screamSummonDriver.driverUpdateTimerOverride = -1f;
            screamSummonDriver.resetCurrentEnemyOnNextDriverSelection = true;
            screamSummonDriver.selectionRequiresTargetLoS = true;


            //set ward drop above void ball fire and screaming
            wardAi.nextHighPriorityOverride = wardAi;
            wardAi.nextHighPriorityOverride = screamSummonDriver;
            // The two drivers added above use the Secondary and Special slots, so this Primary
            // filter only touches the cloned drivers. Their range becomes 999, and their override
            // hands off to wardAi when the secondary is enabled. wardAi's own override finally
            // points at the scream driver, so the chain is primary, ward, scream; with the
            // secondary disabled, primary goes straight to the scream driver.
            var ai = master.GetComponents<AISkillDriver>();
            for (var i = 0; i < ai.Length; i++)
            {
                if (ai[i] && ai[i].skillSlot == SkillSlot.Primary)
                {
                    ai[i].maxDistance = 999f;
                    ai[i].buttonPressType = AISkillDriver.ButtonPressType.Abstain;
                    if (enableSecondary.Value)
                    {
                        ai[i].nextHighPriorityOverride = wardAi;
                    }
                    else
                    {
                        ai[i].nextHighPriorityOverride = screamSummonDriver;
                    }
                    
                }
            }
            ContentAddition.AddMaster(master);
        }

        /// <summary>
        /// Registers the state types so the state catalog resolves them. Secondary and Special back
        /// the secondary and special skill defs built in SkillSetup.
        /// </summary>
        void RegisterStates()
        {
            ContentAddition.AddEntityState<Secondary>(out _);
            ContentAddition.AddEntityState<Utility>(out _);
            ContentAddition.AddEntityState<Special>(out _);
            ContentAddition.AddEntityState<CharacterMain>(out _);

        }



        /// <summary>
        /// Strips every GenericSkill from the boss and its children, then rebuilds one per enabled
        /// slot; a disabled slot gets no new GenericSkill. DestroyImmediate matters here because
        /// the setup methods add fresh GenericSkill components in the same call, and the deferred
        /// Destroy would leave the old ones in place until the end of the frame.
        /// </summary>
        private void SkillSetup()
        {
            foreach (var skill in characterPrefab.GetComponentsInChildren<GenericSkill>())
            {
                GameObject.DestroyImmediate(skill);
            }

            if (enablePrimary.Value)
            {
                PrimarySetup();
            }
            if (enableSecondary.Value)
            {
                SecondarySetup();
            }
            if (enableSpecial.Value)
            {
                SpecialSetup();
            }
            // Registers SBarnacleOrb through R2API's OrbAPI so the orb catalog includes it. This
            // runs whichever skill flags are set.
            OrbAPI.AddOrb(typeof(SBarnacleOrb));
        }

        private void PassiveSetup()
        {

            var kit = characterPrefab.GetComponent<SkillLocator>();


            LanguageAPI.Add("SUPERBARNACLE_PASSIVE_NAME", "");
            LanguageAPI.Add("SUPERBARNACLE_PASSIVE_DESCRIPTION", "");

            kit.passiveSkill.enabled = false;
            kit.passiveSkill.skillNameToken = "SUPERBARNACLE_PASSIVE_NAME";
            kit.passiveSkill.skillDescriptionToken = "SUPERBARNACLE_PASSIVE_DESCRIPTION";

            kit.passiveSkill.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("passive");


        }

        /// <summary>
        /// The primary reuses the game's void barnacle ChargeFire state on the Weapon state
        /// machine. Because the cooldown starts when the skill ends, the time between shots is the
        /// charge-and-fire duration plus primaryCD, which is 4 seconds by default. mustKeyPress
        /// requires a fresh press for each use.
        /// </summary>
        private void PrimarySetup()
        {
            var kit = characterPrefab.GetComponent<SkillLocator>();

           


            var primarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            primarySkillDef.activationState = new SerializableEntityStateType(typeof(EntityStates.VoidBarnacle.Weapon.ChargeFire));
            primarySkillDef.activationStateMachineName = "Weapon";
            primarySkillDef.baseMaxStock = 1;
            primarySkillDef.baseRechargeInterval = primaryCD.Value;
            primarySkillDef.beginSkillCooldownOnSkillEnd = true;
            primarySkillDef.canceledFromSprinting = false;
            primarySkillDef.fullRestockOnAssign = false;
            primarySkillDef.interruptPriority = InterruptPriority.Any;
            primarySkillDef.isCombatSkill = true;
            primarySkillDef.mustKeyPress = true;
            primarySkillDef.cancelSprintingOnActivation = false;
            primarySkillDef.rechargeStock = 1;
            primarySkillDef.requiredStock = 1;
            primarySkillDef.stockToConsume = 1;
           
            ContentAddition.AddSkillDef(primarySkillDef);

            // A new GenericSkill is added to the root and stored in the locator's primary field.
            // It is then given a single-variant family through reflection, the same pattern used
            // for the infestor's primary.
            kit.primary = characterPrefab.AddComponent<GenericSkill>();

            var family = ScriptableObject.CreateInstance<SkillFamily>();
            family.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(kit.primary, "_skillFamily", family);
            var primaryTarget = kit.primary.skillFamily;
            primaryTarget.variants[0] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef,
                viewableNode = new ViewablesCatalog.Node(primarySkillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(primaryTarget);
        }

        /// <summary>
        /// Same construction as the primary, but running the Secondary state with a default 12
        /// second cooldown counted from when the state ends. The primary, secondary and special all
        /// run on the Weapon state machine, so only one of them can be active at a time.
        /// </summary>
        private void SecondarySetup()
        {
            var kit = characterPrefab.GetComponent<SkillLocator>();

          
            var secondarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            secondarySkillDef.activationState = new SerializableEntityStateType(typeof(Secondary));
            secondarySkillDef.activationStateMachineName = "Weapon";
            secondarySkillDef.baseMaxStock = 1;
            secondarySkillDef.baseRechargeInterval = secondaryCD.Value;
            secondarySkillDef.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef.canceledFromSprinting = false;
            secondarySkillDef.fullRestockOnAssign = false;
            secondarySkillDef.interruptPriority = InterruptPriority.Any;
            secondarySkillDef.isCombatSkill = true;
            secondarySkillDef.mustKeyPress = true;
            secondarySkillDef.cancelSprintingOnActivation = false;
            secondarySkillDef.rechargeStock = 1;
            secondarySkillDef.requiredStock = 1;
            secondarySkillDef.stockToConsume = 1;

            ContentAddition.AddSkillDef(secondarySkillDef);

            kit.secondary = characterPrefab.AddComponent<GenericSkill>();

            var family = ScriptableObject.CreateInstance<SkillFamily>();
            family.variants = new SkillFamily.Variant[1];
            // Here the generic argument is inferred rather than written out; the field written is
            // the same private _skillFamily as for the primary.
            Reflection.SetFieldValue(kit.secondary, "_skillFamily", family);
            var secondaryTarget = kit.secondary.skillFamily;
            secondaryTarget.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondarySkillDef,
                viewableNode = new ViewablesCatalog.Node(secondarySkillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(secondaryTarget);
        }

        private void UtilitySetup()
        {

            var kit = characterPrefab.GetComponent<SkillLocator>();



            LanguageAPI.Add("SUPERBARNACLE_UTIL", "");
            LanguageAPI.Add("SUPERBARNACLE_UTIL_DESCRIPTION", "");


            var utilSkillDef = ScriptableObject.CreateInstance<SkillDef>();
            utilSkillDef.activationState = new SerializableEntityStateType(typeof(Utility));
            utilSkillDef.activationStateMachineName = "PoppyBomb";
            utilSkillDef.baseMaxStock = 1;
            utilSkillDef.baseRechargeInterval = 5f;
            utilSkillDef.beginSkillCooldownOnSkillEnd = true;
            utilSkillDef.canceledFromSprinting = false;
            utilSkillDef.fullRestockOnAssign = false;
            utilSkillDef.interruptPriority = InterruptPriority.Any;
            utilSkillDef.isCombatSkill = false;
            utilSkillDef.mustKeyPress = true;
            utilSkillDef.cancelSprintingOnActivation = false;
            utilSkillDef.rechargeStock = 1;
            utilSkillDef.requiredStock = 1;
            utilSkillDef.stockToConsume = 1;
            utilSkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("utility");
            utilSkillDef.skillDescriptionToken = "SUPERBARNACLE_UTIL_DESCRIPTION";
            utilSkillDef.skillName = "SUPERBARNACLE_UTIL";
            utilSkillDef.skillNameToken = "SUPERBARNACLE_UTIL";

            ContentAddition.AddSkillDef(utilSkillDef);

            kit.utility = characterPrefab.AddComponent<GenericSkill>();

            var family = ScriptableObject.CreateInstance<SkillFamily>();
            family.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(kit.utility, "_skillFamily", family);
            var utilityTarget = kit.utility.skillFamily;
            utilityTarget.variants[0] = new SkillFamily.Variant
            {
                skillDef = utilSkillDef,
                viewableNode = new ViewablesCatalog.Node(utilSkillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(utilityTarget);
        }

        /// <summary>
        /// Runs the Special state on the Weapon machine with specialCD, 30 seconds by default,
        /// counted from when the state ends. On the AI side, the driver for this slot also needs
        /// the boss at or below 75 percent health.
        /// </summary>
        private void SpecialSetup()
        {
            var kit = characterPrefab.GetComponent<SkillLocator>();
                 
            var specialSkillDef = ScriptableObject.CreateInstance<SkillDef>();
            specialSkillDef.activationState = new SerializableEntityStateType(typeof(Special));
            specialSkillDef.activationStateMachineName = "Weapon";
            specialSkillDef.baseMaxStock = 1;
            specialSkillDef.baseRechargeInterval = specialCD.Value;

            specialSkillDef.beginSkillCooldownOnSkillEnd = true;
            specialSkillDef.canceledFromSprinting = false;
            specialSkillDef.fullRestockOnAssign = false;
            specialSkillDef.interruptPriority = InterruptPriority.Any;
            specialSkillDef.isCombatSkill = true;
            specialSkillDef.mustKeyPress = true;
            specialSkillDef.cancelSprintingOnActivation = false;
            specialSkillDef.rechargeStock = 1;
            specialSkillDef.requiredStock = 1;
            specialSkillDef.stockToConsume = 1;

            ContentAddition.AddSkillDef(specialSkillDef);

            kit.special = characterPrefab.AddComponent<GenericSkill>();

            var family = ScriptableObject.CreateInstance<SkillFamily>();
            family.variants = new SkillFamily.Variant[1];
            // As with the other slots, the family is written through reflection and then read back
            // through skillFamily before its only variant is filled and the family is registered.
            Reflection.SetFieldValue(kit.special, "_skillFamily", family);
            var specialTarget = kit.special.skillFamily;
            specialTarget.variants[0] = new SkillFamily.Variant
            {
                skillDef = specialSkillDef,
                viewableNode = new ViewablesCatalog.Node(specialSkillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(specialTarget);
        }
    }



}
