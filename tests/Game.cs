using System.IO;
using System.Linq;
using RoR2;
using RoR2.ExpansionManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;

// The plug-in's state is static, as in the game, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SVoidBarnacle.Tests
{
    /// <summary>
    /// The host's part for the tests: a new start of the game with the plug-in, a run, and the way
    /// into the Void Hive.
    /// </summary>
    internal static class Game
    {
        internal static string ConfigPath => Path.GetFullPath(Path.Combine("BepInEx", "config", MainPlugin.MODUID + ".cfg"));

        // Starts the game anew and lets the loader add the plug-in, with these settings stored.
        internal static MainPlugin Load(params (string section, string value)[] settings)
        {
            Host.Restart();
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.Delete(ConfigPath);
            if (settings.Length > 0)
            {
                File.WriteAllLines(ConfigPath, settings.SelectMany(s => new[] { $"[{s.section}]", $"Value = {s.value}" }));
            }
            return new GameObject("BepInEx_Manager").AddComponent<MainPlugin>();
        }

        internal static Run StartRun(int players, bool dlc1 = true, bool ownExpansion = true)
        {
            ExpansionDef dlc1Def = Addressables.LoadAssetAsync<ExpansionDef>("RoR2/DLC1/Common/DLC1.asset").WaitForCompletion();
            return Run.StartRun(players, new[] { dlc1 ? dlc1Def : null, ownExpansion ? Prefabs.expansionDef : null }.Where(e => e).ToArray());
        }

        // Plays stages, as the teleporter does, until the portal appears, and takes it.
        internal static void EnterVoidHive(int players)
        {
            StartRun(players);
            while (!Interactable("Enter Void Hive"))
            {
                Run.instance.AdvanceStage(Run.instance.nextStageScene);
            }
            Interactable("Enter Void Hive").GetComponent<SceneExitController>().Begin();
        }

        internal static GenericInteraction Interactable(string contextToken)
        {
            return Object.FindObjectsOfType<GenericInteraction>().FirstOrDefault(g => g.contextToken == contextToken);
        }

        internal static CharacterBody[] Bodies(string prefabName)
        {
            return Object.FindObjectsOfType<CharacterBody>().Where(b => b.name == prefabName + "(Clone)" && b.healthComponent.alive).ToArray();
        }

        internal static GameObject[] Spawned(string name)
        {
            return Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && (t.name == name || t.name == name + "(Clone)")).Select(t => t.gameObject).ToArray();
        }

        internal static CharacterBody Spawn(SpawnCard card, Vector3 position, TeamIndex team = TeamIndex.Monster)
        {
            GameObject master = DirectorCore.instance.TrySpawnObject(Utils.DirectorSpawn(card, DirectorPlacementRule.PlacementMode.Direct, position, team, 0f, 0f, true));
            return master.GetComponent<CharacterMaster>().GetBody();
        }

        internal static CharacterBody Player(int index) => Run.instance.players[index].GetBody();

        internal static EntityStateMachine Machine(CharacterBody body, string name) => EntityStateMachine.FindByCustomName(body.gameObject, name);

        // Steps until the condition holds, for at most the given seconds.
        internal static bool RunUntil(System.Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds; t += Time.fixedDeltaTime)
            {
                if (condition())
                {
                    return true;
                }
                Host.Step();
            }
            return condition();
        }
    }
}
