// Stand-in for Unity's serializer: field defaults on creation and field copies for Instantiate (engine not available here)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Serializer
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// a script class or struct the serializer takes apart (not the framework's own types)
		static bool Plain(Type t)
		{
			return t.IsSerializable && !t.IsPrimitive && !t.IsEnum && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		static bool Kept(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Plain(t)) return true;
			// Unlike Unity, which does not serialize nested containers such as arrays of arrays or
			// lists of lists, this check accepts one-dimensional arrays and List<T> nested to any
			// depth, so such fields are given defaults and copied here.
			if (t.IsArray) return t.GetArrayRank() == 1 && Kept(t.GetElementType());
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Kept(t.GetGenericArguments()[0]);
		}

		// a field of a script that Unity would save
		static bool Saved(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Kept(f.FieldType);
		}

		// on creation: null strings become "", arrays and lists empty, [Serializable] classes new
		internal static void Defaults(object o, int depth)
		{
			if (depth > 6) return;
			for (var t = o.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (!Saved(f) || f.FieldType.IsValueType || f.GetValue(o) != null) continue;
					var ft = f.FieldType;
					object v = null;
					if (ft == typeof(string)) v = "";
					else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
					else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						v = Activator.CreateInstance(ft);
						Defaults(v, depth + 1);
					}
					if (v != null) f.SetValue(o, v);
				}
		}

		// engine components: every field but [NonSerialized] ones; scripts: the saved fields
		internal static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
		{
			if (s is Behaviour) ((Behaviour)d).on = ((Behaviour)s).on;
			for (var t = s.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
					if (t.Assembly == engine ? !f.IsStatic && !f.IsNotSerialized : Saved(f)) f.SetValue(d, Dup(f.GetValue(s), map, 0));
		}

		static object Dup(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			var o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (depth > 8) return v;
			var dl = v as Delegate;
			if (dl != null)
			{
				Delegate r = null;
				foreach (var x in dl.GetInvocationList())
				{
					var lc = x.Target as LayoutCall;
					r = Delegate.Combine(r, lc == null ? x : Delegate.CreateDelegate(x.GetType(), lc.Copy(map), x.Method));
				}
				return r;
			}
			var a = v as Array;
			if (a != null)
			{
				var n = (Array)a.Clone();
				if (a.Rank == 1) for (int i = 0; i < n.Length; i++) n.SetValue(Dup(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			var t = v.GetType();
			if (v is IList && t.IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) n.Add(Dup(x, map, depth + 1));
				return n;
			}
			if (t.Assembly != engine && !Plain(t)) return v;
			var c = memberwise.Invoke(v, null);
			for (var x = t; x != null && x != typeof(object) && x != typeof(ValueType); x = x.BaseType)
				foreach (var f in x.GetFields(Fields)) f.SetValue(c, Dup(f.GetValue(c), map, depth + 1));
			return c;
		}
	}
}
