// The save file: an object graph written with its type and every serialized field (as .NET's binary
// serialization takes them: all instance fields not marked [NonSerialized]), read back without
// running constructors. Values: primitives, strings, enums, arrays, List<T>, [Serializable] classes
// and structs; engine objects (scene references) are not saved and read back as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// Writing and reading take the same path. SerializeObjectToFile writes a header string, then
/// passes the root to Write with declared type object. DeserializeObjectFromFile checks that
/// header, then calls Read, which mirrors Write step for step. Both choose each encoding from the
/// declared type of the slot rather than from the value, so a field's type must be the same when
/// read as when written. SavedFields gives both sides one field order, and ReadFields fills objects
/// made without constructors.
/// </summary>
public static class EasySerializer
{
	/// <summary>
	/// Written first as BinaryWriter's length-prefixed string; a file that starts with anything
	/// else is refused on reading.
	/// </summary>
	const string Magic = "EasySerializer 1";
	/// <summary>
	/// DeclaredOnly keeps each type's own fields, so SavedFields visits each class of the chain
	/// once, private base fields included.
	/// </summary>
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public static void SerializeObjectToFile(object obj, string path)
	{
		using (var w = new BinaryWriter(File.Create(path)))
		{
			w.Write(Magic);
			Write(w, obj, typeof(object));
		}
	}

	/// <summary>The object saved at path; throws when the file is missing or not a save file.</summary>
	public static object DeserializeObjectFromFile(string path)
	{
		using (var r = new BinaryReader(File.OpenRead(path)))
		{
			if (r.ReadString() != Magic)
				throw new InvalidDataException("Not a save file: " + path);
			return Read(r, typeof(object));
		}
	}

	static IEnumerable<FieldInfo> SavedFields(Type type)
	{
		var chain = new List<Type>();
		// Inserting at 0 puts the most basic type first, so a base class's fields come before a
		// derived class's; the walk stops at object or ValueType.
		for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			chain.Insert(0, t);
		return chain.SelectMany(t => t.GetFields(Fields))
			.Where(f => !f.IsNotSerialized && !f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType));
	}

	static bool Skipped(Type t)
	{
		// Engine objects and delegates get a false presence flag, so they come back as null.
		return typeof(UnityEngine.Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t);
	}

	static void Write(BinaryWriter w, object v, Type declared)
	{
		if (declared.IsEnum)
		{
			// Enums take 8 bytes whatever their underlying type; Read turns them back with
			// Enum.ToObject.
			w.Write(Convert.ToInt64(v));
			return;
		}
		if (declared.IsPrimitive || declared == typeof(decimal))
		{
			WritePrimitive(w, v);
			return;
		}
		if (declared.IsValueType)
		{
			// Structs have no presence flag, since they are never null; their fields follow
			// inline.
			WriteFields(w, v);
			return;
		}
		// Every reference-typed slot starts with a presence flag; when it is false, nothing else
		// follows.
		w.Write(v != null && !Skipped(v.GetType()));
		if (v == null || Skipped(v.GetType()))
			return;
		Type t = v.GetType();
		// A declared type that may hold a derived one (or a boxed value) tells which it holds.
		if (!declared.IsSealed)
		{
			// Example: a List<int> in a field of type object writes true, false, the list type's
			// name, the count, then each int as four bytes with no flags.
			w.Write(t == declared);
			if (t != declared)
				w.Write(t.AssemblyQualifiedName);
		}
		if (t == typeof(string))
			w.Write((string)v);
		else if (t.IsArray)
		{
			var a = (Array)v;
			w.Write(a.Length);
			foreach (object item in a)
				Write(w, item, t.GetElementType());
		}
		else if (IsList(t))
		{
			var list = (IList)v;
			w.Write(list.Count);
			foreach (object item in list)
				Write(w, item, t.GetGenericArguments()[0]);
		}
		else if (t.IsEnum || t.IsPrimitive || t.IsValueType)
			Write(w, v, t); // a boxed value in a field of type object
		else
			WriteFields(w, v);
	}

	static void WriteFields(BinaryWriter w, object v)
	{
		foreach (FieldInfo f in SavedFields(v.GetType()))
			Write(w, f.GetValue(v), f.FieldType);
	}

	static object Read(BinaryReader r, Type declared)
	{
		if (declared.IsEnum)
			return Enum.ToObject(declared, r.ReadInt64());
		if (declared.IsPrimitive || declared == typeof(decimal))
			return ReadPrimitive(r, declared);
		if (declared.IsValueType)
			return ReadFields(r, declared);
		if (!r.ReadBoolean())
			return null;
		// A sealed declared type, string for one, has no type flag; otherwise a false flag is
		// followed by a type name, and Type.GetType throws when it cannot find that type.
		Type t = declared.IsSealed || r.ReadBoolean() ? declared : Type.GetType(r.ReadString(), true);
		if (t == typeof(string))
			return r.ReadString();
		if (t.IsArray)
		{
			var a = Array.CreateInstance(t.GetElementType(), r.ReadInt32());
			for (int i = 0; i < a.Length; i++)
				a.SetValue(Read(r, t.GetElementType()), i);
			return a;
		}
		if (IsList(t))
		{
			var list = (IList)Activator.CreateInstance(t);
			for (int n = r.ReadInt32(); n > 0; n--)
				list.Add(Read(r, t.GetGenericArguments()[0]));
			return list;
		}
		// A boxed value from an object slot is read with its own stored type, as Write wrote it.
		if (t.IsEnum || t.IsPrimitive || t.IsValueType)
			return Read(r, t);
		return ReadFields(r, t);
	}

	static object ReadFields(BinaryReader r, Type t)
	{
		// No constructor or field initialiser runs, so [NonSerialized] fields keep their defaults
		// (null, zero, false).
		object v = RuntimeHelpers.GetUninitializedObject(t);
		foreach (FieldInfo f in SavedFields(t))
			f.SetValue(v, Read(r, f.FieldType));
		return v;
	}

	static bool IsList(Type t)
	{
		return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
	}

	static void WritePrimitive(BinaryWriter w, object v)
	{
		switch (v)
		{
			case bool x: w.Write(x); break;
			case byte x: w.Write(x); break;
			case sbyte x: w.Write(x); break;
			case char x: w.Write(x); break;
			case short x: w.Write(x); break;
			case ushort x: w.Write(x); break;
			case int x: w.Write(x); break;
			case uint x: w.Write(x); break;
			case long x: w.Write(x); break;
			case ulong x: w.Write(x); break;
			case float x: w.Write(x); break;
			case double x: w.Write(x); break;
			case decimal x: w.Write(x); break;
			default: throw new NotSupportedException("Cannot save a " + v.GetType());
		}
	}

	static object ReadPrimitive(BinaryReader r, Type t)
	{
		// The switch picks by the declared type's code the same widths WritePrimitive wrote; any
		// other type throws.
		switch (Type.GetTypeCode(t))
		{
			case TypeCode.Boolean: return r.ReadBoolean();
			case TypeCode.Byte: return r.ReadByte();
			case TypeCode.SByte: return r.ReadSByte();
			case TypeCode.Char: return r.ReadChar();
			case TypeCode.Int16: return r.ReadInt16();
			case TypeCode.UInt16: return r.ReadUInt16();
			case TypeCode.Int32: return r.ReadInt32();
			case TypeCode.UInt32: return r.ReadUInt32();
			case TypeCode.Int64: return r.ReadInt64();
			case TypeCode.UInt64: return r.ReadUInt64();
			case TypeCode.Single: return r.ReadSingle();
			case TypeCode.Double: return r.ReadDouble();
			case TypeCode.Decimal: return r.ReadDecimal();
			default: throw new NotSupportedException("Cannot read a " + t);
		}
	}
}
