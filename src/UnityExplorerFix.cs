/*
 * Hooks Risk of Rain 2 UI code and UnityExplorer's menu toggle. When the current event system is
 * named "UniverseLibCanvas", local-user lookups return the last user captured from the game's own
 * event system instead of calling the game's method. From a PauseStopController waking until a
 * RuleChoiceController finishes Start, attempts to set ShowMenu are ignored. The plugin's Awake
 * installs every hook once through Startup.
 */
using BepInEx;
using MonoMod.RuntimeDetour;
using RoR2;
using RoR2.UI;
using System;
using UnityEngine.EventSystems;

namespace PeltaLia
{
    /// <summary>
    /// The hard dependency lets Startup reference UnityExplorer types directly.
    /// </summary>
    [BepInDependency("com.sinai.unityexplorer", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public sealed class UnityExplorerFixPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.MelraBex.UnityExplorerFix";
        public const string PluginAuthor = "MelraBex";
        public const string PluginName = "UnityExplorerFix";
        public const string PluginVersion = "1.0.0";

        private void Awake() => UnityExplorerFix.Startup();
    }

    public static class UnityExplorerFix
    {
        private static Hook showMenuHook;
        /// <summary>
        /// While true, BlockIfUnsafe drops every ShowMenu assignment, whether it opens or closes
        /// the menu.
        /// </summary>
        public static bool unsafeToOpen = false;
        public delegate void ShowMenuDel(Action<bool> orig, bool enable);
        /// <summary>
        /// Can be null until a PauseStopController wakes or a game-canvas lookup runs, so callers
        /// may get null.
        /// </summary>
        private static LocalUser lastKnownUser;

        internal static void Startup()
        {
            On.RoR2.UI.SurvivorIconController.GetLocalUser += SurvivorIconController_GetLocalUser;
            On.RoR2.PauseStopController.Awake += PauseStopController_Awake;
            On.RoR2.UI.RuleChoiceController.Start += RuleChoiceController_Start;
            On.RoR2.UI.RuleChoiceController.FindNetworkUser += RuleChoiceController_FindNetworkUser;
            // Detours the ShowMenu property setter, so each assignment passes through
            // BlockIfUnsafe.
            showMenuHook = new Hook(HarmonyLib.AccessTools.PropertySetter(typeof(UnityExplorer.UI.UIManager), nameof(UnityExplorer.UI.UIManager.ShowMenu)), new ShowMenuDel(BlockIfUnsafe));
        }

        private static NetworkUser RuleChoiceController_FindNetworkUser(On.RoR2.UI.RuleChoiceController.orig_FindNetworkUser orig, RuleChoiceController self) => EventSystem.current.name == "UniverseLibCanvas" ? lastKnownUser?.currentNetworkUser : orig.Invoke(self);
        private static void BlockIfUnsafe(Action<bool> orig, bool enable) { if (unsafeToOpen) return; orig.Invoke(enable); }
        private static void RuleChoiceController_Start(On.RoR2.UI.RuleChoiceController.orig_Start orig, RuleChoiceController self) { orig.Invoke(self); unsafeToOpen = false; }
        private static void PauseStopController_Awake(On.RoR2.PauseStopController.orig_Awake orig, PauseStopController self)
        {
            // The menu is hidden before the flag is set, because once unsafeToOpen is true the
            // setter hook would drop this assignment.
            if (UnityExplorer.UI.UIManager.ShowMenu)
                UnityExplorer.UI.UIManager.ShowMenu = false;
            unsafeToOpen = true;
            orig.Invoke(self);
            lastKnownUser = ((MPEventSystem)EventSystem.current).localUser;
        }
        /// <summary>
        /// On the game's own canvas, the assignment refreshes the cache on every call.
        /// </summary>
        private static LocalUser SurvivorIconController_GetLocalUser(On.RoR2.UI.SurvivorIconController.orig_GetLocalUser orig, SurvivorIconController self) => (EventSystem.current.name == "UniverseLibCanvas") ? lastKnownUser : (lastKnownUser = orig.Invoke(self));
    }
}
