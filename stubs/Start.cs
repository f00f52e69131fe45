// The start, playing the hosts' part, then stand-ins for BepInEx, Unity, UnityExplorer, the game and its On hooks.
using HarmonyLib;
using MonoMod.RuntimeDetour;
using PeltaLia;
using RoR2;
using UnityEngine.EventSystems;
using UnityExplorer.UI;
using Icons = RoR2.UI.SurvivorIconController;
using Pause = RoR2.PauseStopController;
using Rules = RoR2.UI.RuleChoiceController;

var game = EventSystem.current = new MPEventSystem { localUser = new LocalUser { currentNetworkUser = new NetworkUser() } };
AccessTools.Method(typeof(UnityExplorerFixPlugin), "Awake").Invoke(new UnityExplorerFixPlugin(), null);
foreach (var e in args)
{
    switch (e)
    {
        case "menu": UIManager.ShowMenu = !UIManager.ShowMenu; break;
        case "lobby": new Pause().Awake(); break;
        case "rules": new Rules().Start(); break;
        case "explorer": EventSystem.current = new EventSystem { name = "UniverseLibCanvas" }; break;
        case "game": EventSystem.current = game; break;
    }
    Console.WriteLine($"{e}: menu {(UIManager.ShowMenu ? "open" : "shut")}, {new Icons().GetLocalUser()?.GetType().Name ?? "nobody"}, {new Rules().FindNetworkUser()?.GetType().Name ?? "nobody"}");
}

namespace BepInEx
{
    /// <summary>
    /// Empty in this stub, unlike BepInEx, where BaseUnityPlugin derives from MonoBehaviour and
    /// gives plugins Logger and Config.
    /// </summary>
    public class BaseUnityPlugin { }
    public class BepInPlugin : Attribute { public BepInPlugin(string guid, string name, string version) { } }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency }
        public BepInDependency(string guid, DependencyFlags flags) { }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem { public static EventSystem current; public string name; }
}

namespace UnityExplorer.UI
{
    public static class UIManager { public static bool ShowMenu { get; set; } }
}

namespace RoR2
{
    public class NetworkUser { }
    public class LocalUser { public NetworkUser currentNetworkUser; }
    public class MPEventSystem : EventSystem { public LocalUser localUser; }
    public class PauseStopController { public void Awake() { } }
}

namespace RoR2.UI
{
    public class SurvivorIconController { public LocalUser GetLocalUser() => ((MPEventSystem)EventSystem.current).localUser; }

    public class RuleChoiceController
    {
        public void Start() { }
        public NetworkUser FindNetworkUser() => ((MPEventSystem)EventSystem.current).localUser.currentNetworkUser;
    }
}

namespace On.RoR2
{
    public static class PauseStopController
    {
        public delegate void orig_Awake(Pause self);
        /// <summary>
        /// Removing a handler does nothing in this stub and no created Hook is kept, unlike
        /// MonoMod's generated On events, where removing a handler undoes its hook; the same holds
        /// for the events below.
        /// </summary>
        public static event Action<orig_Awake, Pause> Awake { add => new Hook(typeof(Pause).GetMethod("Awake"), value); remove { } }
    }
}

namespace On.RoR2.UI
{
    public static class SurvivorIconController
    {
        public delegate LocalUser orig_GetLocalUser(Icons self);
        public static event Func<orig_GetLocalUser, Icons, LocalUser> GetLocalUser { add => new Hook(typeof(Icons).GetMethod("GetLocalUser"), value); remove { } }
    }

    public static class RuleChoiceController
    {
        public delegate void orig_Start(Rules self);
        public delegate NetworkUser orig_FindNetworkUser(Rules self);
        public static event Action<orig_Start, Rules> Start { add => new Hook(typeof(Rules).GetMethod("Start"), value); remove { } }
        public static event Func<orig_FindNetworkUser, Rules, NetworkUser> FindNetworkUser { add => new Hook(typeof(Rules).GetMethod("FindNetworkUser"), value); remove { } }
    }
}
