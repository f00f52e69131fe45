// Stand-in for MonoMod.RuntimeDetour.Hook, made with Harmony: each call of `from` runs `to` instead.
using HarmonyLib;
using System.Reflection;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        private static readonly Dictionary<MethodBase, (Delegate to, Delegate orig)> hooks = new();
        private static MethodBase running;

        public Hook(MethodBase from, Delegate to)
        {
            hooks[from] = (to, Delegate.CreateDelegate(to.Method.GetParameters()[0].ParameterType, (MethodInfo)from));
            new Harmony(nameof(Hook)).Patch(from, new HarmonyMethod(typeof(Hook), ((MethodInfo)from).ReturnType == typeof(void) ? nameof(Void) : nameof(Value)));
        }

        // A void method has no __result: Value's lands in __instance, unused.
        private static bool Void(MethodBase __originalMethod, object __instance, object[] __args) => Value(__originalMethod, __instance, __args, ref __instance);

        // While `to` runs, orig's call of `from` runs the original body.
        private static bool Value(MethodBase __originalMethod, object __instance, object[] __args, ref object __result)
        {
            var (from, outer, (to, orig)) = (__originalMethod, running, hooks[__originalMethod]);
            if (outer == from)
                return true;
            running = from;
            try
            {
                __result = to.Method.Invoke(to.Target, BindingFlags.DoNotWrapExceptions, null, (from.IsStatic ? __args : __args.Prepend(__instance)).Prepend(orig).ToArray(), null);
            }
            finally
            {
                running = outer;
            }
            return false;
        }
    }
}
