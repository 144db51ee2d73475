/*
 * Encode walks the value recursively through WriteValue, which picks a JSON form from each value's
 * runtime kind and passes every child's declared type down so that a subclass instance gets a type
 * tag. Decode parses the text into a JsonDocument and ReadValue walks it, switching on the JSON
 * value kind and steered by the target type, with ReadObject swapping in a tagged subclass. Both
 * directions take their member list from GetMembers, so the members written and the members read
 * agree in set and order. No setup or call order is needed; the member cache is the only shared
 * state.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json;

namespace Zenmetor.JSON
{
	/// <summary>
	/// Reflection-based JSON codec. Encode output is deterministic (members in declaration order,
	/// dictionary keys sorted ordinally, invariant culture) and pure ASCII (other characters are \u-escaped).
	/// </summary>
	public static class JSONCodec
	{
		private const string TypeMember = "__type";
		private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
		/// <summary>
		/// Each type's member list is reflected once and reused by both Encode and Decode.
		/// </summary>
		private static readonly ConcurrentDictionary<Type, MemberInfo[]> MemberCache = new ConcurrentDictionary<Type, MemberInfo[]>();

		/// <summary>
		/// Encodes <paramref name="obj"/> as JSON; prettyPrint adds "\n" line breaks and two-space indentation.
		/// An object whose class differs from its member's, item's or value's declared type leads with a
		/// "__type" member, its class's full name, which Decode reads.
		/// </summary>
		public static string Encode(object obj, bool prettyPrint)
		{
			StringBuilder sb = new StringBuilder();
			// The root's declared type is its own runtime type, so the root never carries
			// "__type"; Decode<Base> of an encoded Derived root therefore builds a Base.
			WriteValue(sb, obj, obj == null ? null : obj.GetType(), prettyPrint, 0);
			return sb.ToString();
		}

		/// <summary>
		/// Decodes <paramref name="json"/> into a <typeparamref name="T"/>. A JSON object's "__type" member
		/// names the class to create, looked up as typePrefix + name, then as the name itself.
		/// Malformed JSON throws System.Text.Json.JsonException.
		/// </summary>
		public static T Decode<T>(string json, string typePrefix)
		{
			return (T)Decode(json, typeof(T), typePrefix);
		}

		/// <summary>
		/// Decode for a type known only at run time.
		/// </summary>
		public static object Decode(string json, Type type, string typePrefix)
		{
			// The document is disposed on return, so every value is copied out while ReadValue
			// walks it.
			using (JsonDocument document = JsonDocument.Parse(json ?? throw new ArgumentNullException(nameof(json))))
			{
				// A null prefix becomes empty, so ReadObject's prefixed lookup reduces to the bare
				// name.
				return ReadValue(document.RootElement, type, typePrefix ?? string.Empty);
			}
		}

		private static void WriteValue(StringBuilder sb, object value, Type declared, bool pretty, int depth)
		{
			if (value == null)
			{
				sb.Append("null");
			}
			else if (value is string || value is char || value is Guid || value is Enum)
			{
				// Strings are tested before IEnumerable because a string is also a sequence of
				// chars. An enum is written by name, or as its digits when the value has no name.
				sb.Append(Quote(Convert.ToString(value, Invariant)));
			}
			else if (value is DateTime)
			{
				// The "o" round-trip form keeps full precision and the DateTimeKind, which
				// ReadString restores with RoundtripKind.
				sb.Append(Quote(((DateTime)value).ToString("o", Invariant)));
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is float || value is double)
			{
				// NaN and the infinities have no JSON number form; they are written as strings.
				double d = Convert.ToDouble(value, Invariant);
				// "R" gives text that parses back to the same value; 0.1f is written as 0.1, not
				// as its widened double digits.
				string text = ((IFormattable)value).ToString("R", Invariant);
				sb.Append(double.IsNaN(d) || double.IsInfinity(d) ? Quote(text) : text);
			}
			else if (value.GetType().IsPrimitive || value is decimal)
			{
				// Invariant culture keeps '.' as the separator: 1234.5m is written as 1234.5 on
				// any machine.
				sb.Append(Convert.ToString(value, Invariant));
			}
			else if (StringConversion(value.GetType(), true) != null)
			{
				// This check comes before the collection checks, so a type that converts
				// implicitly to string is written as that string even if it is also enumerable.
				string text = KeyText(value);
				sb.Append(text == null ? "null" : Quote(text));
			}
			else if (value is IDictionary)
			{
				IDictionary dictionary = (IDictionary)value;
				// The dictionary's value type is each value's declared type; a non-generic
				// dictionary gives object, so every plain-object value in it gets a "__type"
				// member.
				Type itemType = ItemType(value.GetType(), typeof(IDictionary<,>), 1);
				IEnumerable<(string Key, object Value, Type Declared)> entries = dictionary.Keys.Cast<object>()
					.Select(k => (KeyText(k), dictionary[k], itemType));
				WriteContainer(sb, entries.OrderBy(e => e.Key, StringComparer.Ordinal), false, pretty, depth);
			}
			else if (value is IEnumerable)
			{
				Type itemType = ItemType(value.GetType(), typeof(IEnumerable<>), 0);
				// With a List<Base> holding one Derived, only that item gets a "__type" member.
				WriteContainer(sb, ((IEnumerable)value).Cast<object>().Select(v => ((string)null, v, itemType)), true, pretty, depth);
			}
			else
			{
				// Fields are always read. A property is read only if its getter is public, so a
				// property with a private getter is left out.
				IEnumerable<(string Key, object Value, Type Declared)> members = GetMembers(value.GetType())
					.Where(m => m is FieldInfo || ((PropertyInfo)m).GetGetMethod() != null)
					.Select(m => m is FieldInfo ? (m.Name, ((FieldInfo)m).GetValue(value), ((FieldInfo)m).FieldType)
						: (m.Name, ((PropertyInfo)m).GetValue(value, null), ((PropertyInfo)m).PropertyType));
				// A field declared Base that holds a Derived is written as {"__type":"Ns.Derived",
				// ...} followed by the members.
				if (value.GetType() != declared)
				{
					members = new[] { (TypeMember, (object)value.GetType().FullName, typeof(string)) }.Concat(members);
				}
				WriteContainer(sb, members, false, pretty, depth);
			}
		}

		// The declared type of a collection's items (the generic definition's argument at index), or object.
		private static Type ItemType(Type type, Type definition, int index)
		{
			Type generic = FindGeneric(type, definition);
			// For Dictionary<string,int> with IDictionary<,> and index 1, this gives int.
			return generic == null ? typeof(object) : generic.GetGenericArguments()[index];
		}

		private static void WriteContainer(StringBuilder sb, IEnumerable<(string Key, object Value, Type Declared)> entries, bool isArray, bool pretty, int depth)
		{
			sb.Append(isArray ? '[' : '{');
			bool empty = true;
			foreach ((string Key, object Value, Type Declared) entry in entries)
			{
				// A comma goes before every entry except the first.
				sb.Append(empty ? string.Empty : ",");
				NewLine(sb, pretty, depth + 1);
				if (!isArray)
				{
					sb.Append(Quote(entry.Key)).Append(pretty ? ": " : ":");
				}
				WriteValue(sb, entry.Value, entry.Declared, pretty, depth + 1);
				empty = false;
			}
			// An empty container stays "[]" or "{}" even when pretty. Otherwise the closer goes on
			// its own line at the container's depth: {"a":1} at depth 0 prints as "{\n  \"a\":
			// 1\n}".
			if (!empty)
			{
				NewLine(sb, pretty, depth);
			}
			sb.Append(isArray ? ']' : '}');
		}

		private static void NewLine(StringBuilder sb, bool pretty, int depth)
		{
			if (pretty)
			{
				sb.Append('\n').Append(' ', depth * 2);
			}
		}

		private static string Quote(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length + 2);
			sb.Append('"');
			foreach (char c in s)
			{
				int special = "\"\\\n\r\t".IndexOf(c);
				if (special >= 0)
				{
					// The index maps each special char to its short escape: a newline becomes \n
					// and a quote becomes \".
					sb.Append('\\').Append("\"\\nrt"[special]);
				}
				else if (c < 0x20 || c > 0x7E)
				{
					sb.Append("\\u").Append(((int)c).ToString("x4", Invariant));
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.Append('"').ToString();
		}

		// Public instance fields, then public properties without index parameters, each base class first and in
		// declaration order, skipping [NonSerialized] / [IgnoreDataMember]; a redeclared name keeps its first
		// position but uses the most derived member.
		private static MemberInfo[] GetMembers(Type type)
		{
			return MemberCache.GetOrAdd(type, t =>
			{
				const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
				List<Type> chain = new List<Type>();
				for (Type c = t; c != null && c != typeof(object); c = c.BaseType)
				{
					// Inserting at the front leaves the chain base-first, so inherited members
					// come before the derived class's own.
					chain.Insert(0, c);
				}
				// Metadata tokens follow declaration order within each class. Every field in the
				// chain comes before any property.
				IEnumerable<MemberInfo> fields = chain.SelectMany(c => c.GetFields(Flags).Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false)).OrderBy(f => f.MetadataToken));
				IEnumerable<MemberInfo> properties = chain.SelectMany(c => c.GetProperties(Flags).Where(p => p.GetIndexParameters().Length == 0).OrderBy(p => p.MetadataToken));
				return fields.Concat(properties).Where(m => !m.IsDefined(typeof(IgnoreDataMemberAttribute), true))
					.GroupBy(m => m.Name).Select(g => g.Last()).ToArray();
			});
		}

		private static object ReadValue(JsonElement element, Type type, string typePrefix)
		{
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			switch (element.ValueKind)
			{
				case JsonValueKind.Null:
					// A null into a non-nullable value type gives its default, so an int member
					// gets 0. Nullable and reference targets get null.
					return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
				case JsonValueKind.True:
				case JsonValueKind.False:
					// For an object target a bool stays a bool. For an int target true becomes 1
					// through Convert.
					return ConvertScalar(element.GetBoolean(), target);
				case JsonValueKind.String:
					return ReadString(element.GetString(), target);
				case JsonValueKind.Number:
					return ReadNumber(element, target);
				case JsonValueKind.Array:
					return ReadArray(element, target, typePrefix);
				default:
					return ReadObject(element, target, typePrefix);
			}
		}

		private static object ConvertScalar(object value, Type type)
		{
			// A long 5 into an enum goes through Enum.ToObject. A long 300 into byte makes Convert
			// throw OverflowException.
			return type.IsInstanceOfType(value) ? value : type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, Invariant);
		}

		// A type with an implicit conversion to string (an interned string, say) is written as that string.
		private static string KeyText(object value)
		{
			MethodInfo toString = StringConversion(value.GetType(), true);
			// Without a conversion the text is culture-free, so 1.5 becomes "1.5".
			return toString != null ? (string)toString.Invoke(null, new[] { value }) : Convert.ToString(value, Invariant);
		}

		// The type's implicit conversion to string (toString) or from string, or null.
		private static MethodInfo StringConversion(Type type, bool toString)
		{
			// Only public static implicit operators declared on the type count; explicit operators
			// are ignored.
			return type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit"
				&& m.ReturnType == (toString ? typeof(string) : type) && m.GetParameters()[0].ParameterType == (toString ? type : typeof(string)));
		}

		private static object ReadString(string s, Type type)
		{
			MethodInfo fromString = type == typeof(string) ? null : StringConversion(type, false);
			// ReadString also reads dictionary keys. The order is conversion, then enum ignoring
			// case ("red" gives Red), then DateTime, then Guid, then Convert ("42" into int gives
			// 42).
			return fromString != null ? fromString.Invoke(null, new object[] { s })
				: type.IsEnum ? Enum.Parse(type, s, true)
				: type == typeof(DateTime) ? DateTime.Parse(s, Invariant, DateTimeStyles.RoundtripKind)
				: type == typeof(Guid) ? (object)Guid.Parse(s)
				: ConvertScalar(s, type);
		}

		// Integral numbers become long when the target is object; other numbers double.
		private static object ReadNumber(JsonElement element, Type type)
		{
			long integral;
			ulong unsigned;
			decimal exact;
			if (type == typeof(string) || type == typeof(float))
			{
				// A string target gets the literal exactly as written, so 1.50 stays "1.50". A
				// float is parsed straight from those digits.
				return ConvertScalar(element.GetRawText(), type);
			}
			// A decimal literal out of decimal's range falls through to the later steps.
			if (type == typeof(decimal) && element.TryGetDecimal(out exact))
			{
				return exact;
			}
			// Only a plain integer literal succeeds here. Literals like 1.0 or 1e3 fall through to
			// GetDouble.
			if (type != typeof(double) && element.TryGetInt64(out integral))
			{
				return ConvertScalar(integral, type);
			}
			// This catches integers above long.MaxValue, such as 18446744073709551615 into ulong.
			// For an object target such an integer becomes a double.
			if (type != typeof(double) && type != typeof(object) && element.TryGetUInt64(out unsigned))
			{
				return ConvertScalar(unsigned, type);
			}
			// A fractional literal into an int rounds half to even through Convert: 2.5 gives 2
			// and 3.5 gives 4.
			return ConvertScalar(element.GetDouble(), type);
		}

		// Arrays, List<T> and its interfaces, or any other creatable collection with an Add(T) method.
		private static object ReadArray(JsonElement element, Type type, string typePrefix)
		{
			// A target with no IEnumerable<T>, including object, reads its items as object.
			Type itemType = type.IsArray ? type.GetElementType() : (FindGeneric(type, typeof(IEnumerable<>)) ?? typeof(IEnumerable<object>)).GetGenericArguments()[0];
			IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
			foreach (JsonElement item in element.EnumerateArray())
			{
				list.Add(ReadValue(item, itemType, typePrefix));
			}
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(itemType, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			// The List<T> itself is returned when the target is List<T>, IList<T>, IEnumerable<T>,
			// IReadOnlyList<T> or object.
			if (type.IsInstanceOfType(list))
			{
				return list;
			}
			// Any other target, such as HashSet<int>, is created even through a non-public
			// constructor and filled through Add(itemType).
			object collection = Activator.CreateInstance(type, true);
			MethodInfo add = type.GetMethod("Add", new[] { itemType });
			foreach (object item in list)
			{
				add.Invoke(collection, new[] { item });
			}
			return collection;
		}

		private static object ReadObject(JsonElement element, Type type, string typePrefix)
		{
			JsonElement typeName;
			if (element.TryGetProperty(TypeMember, out typeName) && typeName.ValueKind == JsonValueKind.String)
			{
				// With prefix "Game." and tag "Weapon", "Game.Weapon" is tried first, then
				// "Weapon".
				Type named = ResolveType(typePrefix + typeName.GetString()) ?? ResolveType(typeName.GetString());
				// A tag that does not resolve, names an abstract class, or is not assignable to
				// the expected type is ignored, and the expected type is kept.
				type = named != null && !named.IsAbstract && type.IsAssignableFrom(named) ? named : type;
			}
			// Object and non-generic IDictionary targets both read as string-keyed dictionaries of
			// object.
			Type dictionaryType = type == typeof(object) || type == typeof(IDictionary) ? typeof(IDictionary<string, object>) : FindGeneric(type, typeof(IDictionary<,>), typeof(IReadOnlyDictionary<,>));
			if (dictionaryType != null)
			{
				Type[] args = dictionaryType.GetGenericArguments();
				// Interface and object targets get a concrete Dictionary<K,V>; a class target is
				// created as itself.
				object dictionary = Activator.CreateInstance(type.IsInterface || type == typeof(object) ? typeof(Dictionary<,>).MakeGenericType(args) : type, true);
				PropertyInfo indexer = typeof(IDictionary<,>).MakeGenericType(args).GetProperty("Item");
				foreach (JsonProperty p in element.EnumerateObject())
				{
					// A key "3" for an int-keyed dictionary becomes 3. A repeated key keeps the
					// last value.
					indexer.SetValue(dictionary, ReadValue(p.Value, args[1], typePrefix), new[] { ReadString(p.Name, args[0]) });
				}
				return dictionary;
			}
			// Members missing from the JSON keep their constructor values. A struct is filled in
			// its box, and that box is returned.
			object result = Activator.CreateInstance(type, true);
			// Readonly fields and properties without a setter are skipped, so their JSON values
			// are dropped.
			MemberInfo[] members = GetMembers(type).Where(m => m is FieldInfo ? !((FieldInfo)m).IsInitOnly : ((PropertyInfo)m).CanWrite).ToArray();
			foreach (JsonProperty p in element.EnumerateObject())
			{
				// An exact name wins over a case-insensitive match. Unknown names are ignored, and
				// a repeated name leaves the last value.
				MemberInfo member = members.FirstOrDefault(m => m.Name == p.Name) ?? members.FirstOrDefault(m => string.Equals(m.Name, p.Name, StringComparison.OrdinalIgnoreCase));
				if (member is FieldInfo)
				{
					((FieldInfo)member).SetValue(result, ReadValue(p.Value, ((FieldInfo)member).FieldType, typePrefix));
				}
				else if (member != null)
				{
					((PropertyInfo)member).SetValue(result, ReadValue(p.Value, ((PropertyInfo)member).PropertyType, typePrefix), null);
				}
			}
			return result;
		}

		// The first of the given generic interface definitions that the type is or implements, or null.
		private static Type FindGeneric(Type type, params Type[] definitions)
		{
			// The type itself is checked before its interfaces.
			Type[] candidates = new[] { type }.Concat(type.GetInterfaces()).Where(c => c.IsGenericType).ToArray();
			// The order of definitions sets the preference: a dictionary matching both
			// IDictionary<,> and IReadOnlyDictionary<,> gives the IDictionary<,> form.
			return definitions.Select(d => candidates.FirstOrDefault(c => c.GetGenericTypeDefinition() == d)).FirstOrDefault(c => c != null);
		}

		private static Type ResolveType(string name)
		{
			// The name must be a full name. Loaded assemblies are searched in order, and the first
			// match wins.
			return string.IsNullOrEmpty(name) ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
		}
	}
}
