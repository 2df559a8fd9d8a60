// The host's part, on the stand-in in stubs/: as the loader it loads SVoidBarnacle.dll and adds
// its [BepInPlugin] class to a GameObject; as the game it starts a run, plays stages until the
// Void Hive portal appears, takes it, lets the players fight the towers and the boss, and takes
// the exit portal. It prints what it reads off the objects.
// Usage: dotnet run --project example [players]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using EntityStates;
using R2API;
using RoR2;
using RoR2.ExpansionManagement;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;

internal static class Program
{
    /// <summary>
    /// GameObjects already reported or passed over; Watch adds each new root object here, and
    /// everything present just before the portal is taken is added at once, so only what the Void
    /// Hive brings shows up.
    /// </summary>
    private static readonly HashSet<GameObject> seen = new HashSet<GameObject>();
    /// <summary>
    /// Last state type seen on each state machine, so Watch prints a machine only when its state
    /// type changes.
    /// </summary>
    private static readonly Dictionary<EntityStateMachine, Type> states = new Dictionary<EntityStateMachine, Type>();
    /// <summary>
    /// Running totals keyed by "spawned &lt;name&gt;" or "&lt;machine&gt; &lt;state&gt;"; Watch
    /// uses them to stop printing a kind after three, and the totals are printed at the end.
    /// </summary>
    private static readonly Dictionary<string, int> skillCounts = new Dictionary<string, int>();
    private static string bossBuffs = "", music = "";
    /// <summary>
    /// Starts at -1, a count no list can have, so the first Watch always prints the objective
    /// count, even when it is zero.
    /// </summary>
    private static int towers = -1;

    private static int Main(string[] args)
    {
        // Player count from the first argument, else 1; an argument that is not a number makes
        // int.Parse throw.
        int players = args.Length > 0 ? int.Parse(args[0]) : 1;

        // The loader: the plug-in class of the assembly goes on a lasting GameObject.
        Assembly plugin = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "SVoidBarnacle.dll"));
        // The first type in the assembly that carries BepInPlugin is taken as the plug-in; First
        // throws if there is none.
        Type pluginType = plugin.GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
        var loader = new GameObject("BepInEx_Manager");
        UnityEngine.Object.DontDestroyOnLoad(loader);
        var instance = (BaseUnityPlugin)loader.AddComponent(pluginType);
        Console.WriteLine($"Loaded {pluginType.GetCustomAttribute<BepInPlugin>().Name} {pluginType.GetCustomAttribute<BepInPlugin>().Version}; config: {instance.Config.ConfigFilePath}");
        PrintContent();

        // The game: a run with both expansions on.
        var dlc1 = Addressables.LoadAssetAsync<ExpansionDef>("RoR2/DLC1/Common/DLC1.asset").WaitForCompletion();
        var own = (ExpansionDef)ContentAddition.added["ExpansionDef"][0];
        Run run = Run.StartRun(players, dlc1, own);
        Console.WriteLine($"\nRun started with {run.participatingPlayerCount} player(s), expansions {dlc1.name} and {own.name}");
        GenericInteraction portal = null;
        // At most ten stages; the loop stops as soon as the Void Hive portal is found, tested
        // through Unity's object-to-bool conversion.
        for (int stage = 0; stage < 10 && !portal; stage++)
        {
            Host.Step();
            portal = Interactable("Enter Void Hive");
            Console.WriteLine($"Stage {Stage.instance.sceneDef.cachedName}: stages cleared {run.stageClearCount}, Void Hive portal: {(portal ? "yes, at " + portal.transform.position : "no")}");
            if (!portal)
            {
                // No portal on this stage, so the teleporter's exit is taken and the next pass
                // searches the following stage.
                Interactable("Activate Teleporter").GetComponent<SceneExitController>().Begin();
            }
        }
        // Everything present before the portal is taken is marked seen, so the first Watch in the
        // Void Hive reports only objects that arrived with it or later.
        seen.UnionWith(UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject));
        portal.GetComponent<SceneExitController>().Begin();
        Console.WriteLine($"\nTook the portal to {Stage.instance.sceneDef.cachedName}");
        Console.WriteLine($"  fight controller: {UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Any(b => b.GetType().Name == "SVoidBarnacleBossFightController")}");
        Console.WriteLine($"  teleporter: {(Interactable("Activate Teleporter") ? "yes" : "none")}, combat directors: {UnityEngine.Object.FindObjectsOfType<CombatDirector>().Length}, scene director credits: {UnityEngine.Object.FindObjectsOfType<SceneDirector>()[0].monsterCredit}");
        GlobalEventManager.onCharacterDeathGlobal += report => Console.WriteLine($"{Time.time,7:0.00}s death: {report.victimBody.name} at {report.victimBody.transform.position}");

        CharacterBody boss = null;
        bool bossDead = false;
        // Runs for at most 300 seconds of simulated time, for example 15000 steps when the fixed
        // step is 0.02 s, and stops before the next step once the exit portal exists.
        for (int step = 1; step * Time.fixedDeltaTime < 300f && !Interactable("Leave Void Hive"); step++)
        {
            Host.Step();
            Watch();
            // The players' spots as the boss dies and as the rewards come show the death bomb's pull.
            if (boss && !boss.healthComponent.alive && !bossDead || Interactable("Leave Void Hive"))
            {
                bossDead = true;
                Console.WriteLine($"{Time.time,7:0.00}s players at {string.Join(", ", run.players.Where(p => p.GetBody()).Select(p => p.GetBody().transform.position))}");
            }
            // The boss is searched for until found and then kept; only live bodies are searched,
            // so a destroyed boss is not picked up again.
            boss = boss ? boss : Bodies().FirstOrDefault(b => b.name.StartsWith("SuperVoidBarnacleBody"));
            // Once the second wave has come, the players fight back every second: the towers
            // first, then the boss.
            if (step * Time.fixedDeltaTime > 32f && step % (int)Math.Round(1f / Time.fixedDeltaTime) == 0)
            {
                foreach (CharacterMaster player in run.players.Where(p => p.GetBody()))
                {
                    // Each player picks the first living tower; only when none stands does the
                    // boss become the target, and with neither alive the target is null.
                    CharacterBody target = Bodies().Where(b => b.name.StartsWith("VoidTowerBody")).FirstOrDefault() ?? (boss && boss.healthComponent.alive ? boss : null);
                    // Towers take 600 damage and the boss 250 per hit; the null-conditional skips
                    // the hit when there is no target.
                    target?.healthComponent.TakeDamage(new DamageInfo { damage = target == boss ? 250f : 600f, attacker = player.GetBody().gameObject, position = target.transform.position });
                }
            }
        }
        Host.Run(1f);
        // Prints what appeared or changed during Host.Run before the totals are printed.
        Watch();
        Console.WriteLine($"\nPlayers' money: {string.Join(", ", run.players.Select(p => p.money))}; skills and spawns: {string.Join(", ", skillCounts.Select(p => $"{p.Key} x{p.Value}"))}");
        GenericInteraction exit = Interactable("Leave Void Hive");
        if (!exit)
        {
            Console.WriteLine("No exit portal appeared.");
            return 1;
        }
        exit.GetComponent<SceneExitController>().Begin();
        Console.WriteLine($"Took \"Leave Void Hive\" to {Stage.instance.sceneDef.cachedName}: stages cleared {run.stageClearCount}");
        return 0;
    }

    /// <summary>
    /// Lists what the plug-in registered, kind by kind, from the ContentAddition.added lists,
    /// reading each prefab's components for its stats and skills.
    /// </summary>
    private static void PrintContent()
    {
        Console.WriteLine("Registered content:");
        foreach (GameObject body in ContentAddition.added["Body"].Cast<GameObject>())
        {
            CharacterBody b = body.GetComponent<CharacterBody>();
            SkillLocator skills = body.GetComponent<SkillLocator>();
            string slots = string.Join(", ", new[] { ("primary", skills.primary), ("secondary", skills.secondary), ("utility", skills.utility), ("special", skills.special) }
                .Select(s => $"{s.Item1}={(s.Item2 ? s.Item2.skillDef.activationState.stateType.Name : "none")}"));
            Console.WriteLine($"  body {body.name}: HP {b.baseMaxHealth} (+{b.levelMaxHealth}/lvl), regen {b.baseRegen}, damage {b.baseDamage}, attack speed {b.baseAttackSpeed}, crit {b.baseCrit}, armor {b.baseArmor}, scale {body.GetComponent<ModelLocator>().modelBaseTransform?.localScale}; skills {slots}; death {body.GetComponent<CharacterDeathBehavior>().deathState.stateType.Name}");
        }
        foreach (GameObject master in ContentAddition.added["Master"].Cast<GameObject>())
        {
            // Each driver shows its custom name, or its slot when the name is null, and the custom
            // name of the driver it hands over to, or "-".
            Console.WriteLine($"  master {master.name} -> {master.GetComponent<CharacterMaster>().bodyPrefab.name}; drivers {string.Join(", ", master.GetComponents<RoR2.CharacterAI.AISkillDriver>().Select(d => $"{d.customName ?? d.skillSlot.ToString()}({d.skillSlot}, max {d.maxDistance}, next {d.nextHighPriorityOverride?.customName ?? "-"})"))}");
        }
        foreach (SkillDef skill in ContentAddition.added["SkillDef"].Cast<SkillDef>())
        {
            Console.WriteLine($"  skill {skill.activationState.stateType.Name} on \"{skill.activationStateMachineName}\", cooldown {skill.baseRechargeInterval}");
        }
        foreach (GameObject projectile in ContentAddition.added["Projectile"].Cast<GameObject>())
        {
            ProjectileSimple simple = projectile.GetComponent<ProjectileSimple>();
            Console.WriteLine($"  projectile {projectile.name}" + (simple ? $": speed {simple.desiredForwardSpeed}, lifetime {simple.lifetime}" : ""));
        }
        Console.WriteLine($"  effects: {string.Join(", ", ContentAddition.added["Effect"])}");
        Console.WriteLine($"  skill families: {ContentAddition.added["SkillFamily"].Count}; states: {string.Join(", ", ContentAddition.added["EntityState"].Cast<Type>().Select(t => t.Name))}; orbs: {string.Join(", ", ContentAddition.added["Orb"].Cast<Type>().Select(t => t.Name))}");
        Console.WriteLine($"  tokens: SUPERBARNACLE_NAME = {RoR2.Language.GetString("SUPERBARNACLE_NAME")}, SUPERITMOON_NAME = {RoR2.Language.GetString("SUPERITMOON_NAME")}, VOIDTOWER_NAME = {RoR2.Language.GetString("VOIDTOWER_NAME")}");
    }

    private static GenericInteraction Interactable(string contextToken)
    {
        // Exact match on the context token; null when none matches.
        return UnityEngine.Object.FindObjectsOfType<GenericInteraction>().FirstOrDefault(g => g.contextToken == contextToken);
    }

    private static IEnumerable<CharacterBody> Bodies() => UnityEngine.Object.FindObjectsOfType<CharacterBody>().Where(b => b.healthComponent.alive);

    // Prints what changed in the scene since the last step.
    private static void Watch()
    {
        string time = $"{Time.time,7:0.00}s";
        // New root objects only: seen.Add both tests and records, and as it runs before the master
        // test, masters are also marked seen and never printed.
        var spawned = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && seen.Add(t.gameObject) && !t.GetComponent<CharacterMaster>()).Select(t => t.gameObject).ToList();
        foreach (IGrouping<string, GameObject> group in spawned.GroupBy(g => g.name))
        {
            GameObject first = group.First();
            // Bodies, encounters, portals and pickups always; projectiles and effects three times
            // a kind, then counted.
            string key = "spawned " + group.Key.Replace("(Clone)", "");
            // spawns keeps the total from before this group. Example: two bullets then one more
            // gives 0, printed; then 2, printed with the note because 2+1 reaches 3; any later
            // ones are only counted.
            skillCounts[key] = (skillCounts.TryGetValue(key, out int spawns) ? spawns : 0) + group.Count();
            bool always = first.GetComponent<CharacterBody>() || first.GetComponent<GenericInteraction>() || first.GetComponent<PickupDropletController>();
            if (spawns >= 3 && !always)
            {
                continue;
            }
            string detail = !always && spawns + group.Count() >= 3 ? " (further ones counted at the end)" : "";
            if (first.GetComponent<BossGroup>())
            {
                detail += $" (encounter \"{first.GetComponent<BossGroup>().bestObservedName}\")";
            }
            else if (first.GetComponent<CharacterBody>()?.master)
            {
                detail += $" (master {first.GetComponent<CharacterBody>().master.name}, team {first.GetComponent<TeamComponent>().teamIndex})";
            }
            else if (first.GetComponent<PickupDropletController>())
            {
                detail += $" ({string.Join(", ", group.Select(g => g.GetComponent<PickupDropletController>().pickupIndex))})";
            }
            else if (first.GetComponent<GenericInteraction>())
            {
                detail += $" (\"{first.GetComponent<GenericInteraction>().contextToken}\")";
            }
            else if (first.GetComponent<ProjectileDamage>())
            {
                detail += $" (damage {first.GetComponent<ProjectileDamage>().damage:0.0})";
            }
            Console.WriteLine($"{time} spawned {group.Key}{(group.Count() > 1 ? " x" + group.Count() : "")} at {first.transform.position}{detail}");
        }
        foreach (EntityStateMachine machine in UnityEngine.Object.FindObjectsOfType<EntityStateMachine>())
        {
            Type state = machine.state?.GetType();
            if (state == null || states.TryGetValue(machine, out Type last) && last == state)
            {
                continue;
            }
            // Recorded before the Idle test, so leaving a skill for Idle and entering it again
            // counts and prints as a new entry.
            states[machine] = state;
            if (state == typeof(Idle) || state == typeof(GenericCharacterMain))
            {
                continue;
            }
            string key = $"{machine.name.Replace("(Clone)", "")} {state.Name}";
            // count is the number from before this one, 0 for a new key; the first three are
            // printed and the third carries the note.
            skillCounts[key] = skillCounts.TryGetValue(key, out int count) ? count + 1 : 1;
            if (count < 3)
            {
                Console.WriteLine($"{time} {key}{(count == 2 ? " (further ones counted at the end)" : "")}");
            }
        }
        CharacterBody boss = Bodies().FirstOrDefault(b => b.name.StartsWith("SuperVoidBarnacleBody"));
        string buffs = boss ? $"health {boss.healthComponent.health:0}/{boss.healthComponent.fullHealth:0}, buffs [{string.Join(", ", boss.activeBuffs.Select(b => b.name))}]" : "";
        if (boss && buffs != bossBuffs)
        {
            Console.WriteLine($"{time} boss {buffs}");
        }
        // Cleared to empty while no boss lives, so a boss that appears later is printed at once.
        bossBuffs = buffs;
        // On each change in the number of objective providers, the count and the first one's token
        // are printed; the token part is empty when none remain.
        int towerCount = InstanceTracker.GetInstancesList<GenericObjectiveProvider>().Count;
        if (towerCount != towers)
        {
            Console.WriteLine($"{time} objectives: {towerCount} x \"{InstanceTracker.GetInstancesList<GenericObjectiveProvider>().FirstOrDefault()?.objectiveToken}\"");
            towers = towerCount;
        }
        string playing = string.Join(", ", AkSoundEngine.playingEvents.Select(p => $"event {p.Value} (playing id {p.Key})"));
        if (playing != music)
        {
            Console.WriteLine($"{time} music: {(playing.Length > 0 ? playing : "stopped")}");
            music = playing;
        }
    }
}
