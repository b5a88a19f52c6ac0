/*
 * Finds game types by name in the assembly named Assembly-CSharp and reads, writes or calls their
 * members by name, including non-public and inherited ones. FindType resolves the names that the
 * other helpers start from. GetFrom and SetMember walk up the base types one level at a time. Conv
 * adapts values for writes; TryCall and TryDamage choose a method overload from its parameters.
 * Failures are written to FileLog and reported as null or false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RaftAdminMenu
{
    // Reflection helpers.
    public static class ReflectionHelper
    {
        /// <summary>
        /// DeclaredOnly limits each lookup to one class level, so GetFrom and SetMember step
        /// through BaseType themselves to reach inherited private members.
        /// </summary>
        const BindingFlags ALL = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// Only successful lookups are cached, so an unknown name is searched for again on every
        /// call.
        /// </summary>
        static Dictionary<string, Type> cache = new Dictionary<string, Type>();
        static Assembly asm;

        public static Type FindType(string name)
        {
            Type t; if (cache.TryGetValue(name, out t)) return t;
            // The assembly is searched for only while asm is still null, so the scan repeats until
            // that assembly has loaded.
            if (asm == null) foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) if (a.GetName().Name == "Assembly-CSharp") { asm = a; break; }
            t = asm != null ? asm.GetType(name) : null;
            if (t != null) cache[name] = t;
            return t;
        }

        // Singleton accessor, e.g. GetComponentManagerValue("Inventory") -> ComponentManager<Inventory>.Value
        public static object GetComponentManagerValue(string typeName)
        {
            var t = FindType(typeName);
            // The backtick-1 name is the open generic with one type parameter; MakeGenericType
            // closes it over t, and Value is read with no instance, so it must be static.
            var cmt = FindType("ComponentManager`1");
            if (t == null || cmt == null) return null;
            try { return GetFrom(null, cmt.MakeGenericType(t), "Value"); }
            catch (Exception e) { FileLog.Write("CM " + typeName + ": " + e.Message); return null; }
        }

        // Calls the first Damage overload that succeeds, filling the other parameters with defaults.
        public static bool TryDamage(object target, float dmg)
        {
            if (target == null) return false;
            var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            for (int i = 0; i < methods.Length; i++)
            {
                if (methods[i].Name != "Damage") continue;
                var ps = methods[i].GetParameters();
                object[] args = new object[ps.Length];
                bool asDamage = true;
                for (int k = 0; k < ps.Length; k++)
                {
                    Type p = ps[k].ParameterType;
                    // Only the first float gets dmg; for Damage(float, Vector3, float) the
                    // arguments become (dmg, Vector3.up, 0f) unless the last parameter is
                    // optional.
                    if (p == typeof(float) && asDamage) { args[k] = dmg; asDamage = false; }
                    else if (p == typeof(UnityEngine.Vector3)) args[k] = UnityEngine.Vector3.up;
                    else if (ps[k].IsOptional) args[k] = ps[k].DefaultValue;
                    else if (p.IsValueType) args[k] = Activator.CreateInstance(p);
                    else args[k] = null;
                }
                // If the call throws, the error is logged and the next Damage overload is tried.
                try { methods[i].Invoke(target, args); return true; }
                catch (Exception e) { FileLog.Write("Damage overload failed: " + e.Message); }
            }
            return false;
        }

        public static object Get(object o, string name) { return o == null ? null : GetFrom(o, o.GetType(), name); }
        public static object GetStatic(string typeName, string name) { return GetFrom(null, FindType(typeName), name); }

        static object GetFrom(object o, Type t, string name)
        {
            if (t == null) return null;
            try
            {
                for (var cur = t; cur != null; cur = cur.BaseType)
                {
                    var f = cur.GetField(name, ALL);
                    // At each level a field is checked before a property, and the most-derived
                    // match wins.
                    if (f != null) return f.GetValue(f.IsStatic ? null : o);
                    var p = cur.GetProperty(name, ALL);
                    // Indexed properties are skipped, so the search goes on to the base type.
                    if (p != null && p.CanRead && p.GetIndexParameters().Length == 0)
                    {
                        var g = p.GetGetMethod(true); return g.Invoke(g.IsStatic ? null : o, null);
                    }
                }
            }
            catch (Exception e) { FileLog.Write("Get " + name + ": " + e.Message); }
            return null;
        }

        public static bool SetMember(object o, Type t, string name, object v)
        {
            // An explicit t lets static members be set with a null o.
            if (t == null && o != null) t = o.GetType();
            if (t == null) return false;
            try
            {
                for (var cur = t; cur != null; cur = cur.BaseType)
                {
                    var f = cur.GetField(name, ALL);
                    if (f != null) { f.SetValue(f.IsStatic ? null : o, Conv(v, f.FieldType)); return true; }
                    var p = cur.GetProperty(name, ALL);
                    if (p != null && p.CanWrite)
                    {
                        var s = p.GetSetMethod(true); s.Invoke(s.IsStatic ? null : o, new object[] { Conv(v, p.PropertyType) }); return true;
                    }
                }
            }
            catch (Exception e) { FileLog.Write("Set " + name + "=" + v + ": " + e.Message); }
            return false;
        }

        static object Conv(object v, Type to)
        {
            if (v == null) return null;
            // Strings are parsed by enum name, and numbers are mapped by value, so 2 becomes the
            // member whose value is 2.
            if (to.IsEnum) return v is string ? Enum.Parse(to, (string)v) : Enum.ToObject(to, v);
            if (to.IsAssignableFrom(v.GetType())) return v;
            // For example, double 3.0 becomes int 3; an impossible conversion throws, and
            // SetMember catches it and returns false.
            return Convert.ChangeType(v, to);
        }

        // Invoke an instance or static method by name, filling trailing defaults. Returns result.
        public static bool TryCall(object target, Type type, string name, out object result, params object[] args)
        {
            result = null;
            if (type == null && target != null) type = target.GetType();
            if (type == null) return false;
            // FlattenHierarchy also brings in public and protected static methods from base types.
            MethodInfo[] ms = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            foreach (MethodInfo m in ms)
            {
                if (m.Name != name) continue;
                // Instance methods are skipped when there is no target, so with a null target only
                // static overloads can match.
                if (!m.IsStatic && target == null) continue;
                var ps = m.GetParameters();
                if (ps.Length < args.Length) continue;
                var inv = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length; i++)
                {
                    if (i < args.Length)
                    {
                        object a = args[i];
                        // Matching needs exact assignability with no conversion, so an int
                        // argument never matches a float parameter; a null argument matches only
                        // reference types.
                        if (a == null) { if (ps[i].ParameterType.IsValueType) { ok = false; break; } }
                        else if (!ps[i].ParameterType.IsAssignableFrom(a.GetType())) { ok = false; break; }
                        inv[i] = a;
                    }
                    else if (ps[i].IsOptional) inv[i] = ps[i].DefaultValue;
                    else { ok = false; break; }
                }
                if (!ok) continue;
                // The first overload that passes and runs without throwing wins; a failure logs
                // the inner exception and the search goes on.
                try { result = m.Invoke(m.IsStatic ? null : target, inv); return true; }
                catch (Exception e) { Exception inner = e.InnerException ?? e; FileLog.Write(name + " failed: " + inner.Message); }
            }
            return false;
        }
    }
}
