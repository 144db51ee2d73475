using System;
using System.Diagnostics;
using System.Collections.Generic;

//See http://msdn.microsoft.com/en-us/library/system.string.isinterned.aspx

namespace Zenmetor.StringInterning
{
	[DebuggerDisplay ("Interned: {_value}")]
	public struct InternedString : IEquatable<InternedString>, IComparable<InternedString>
	{
		/// <summary>
		/// This field is public, so code can assign a string that has not been interned, and then
		/// == stops matching equal values.
		/// </summary>
		public string _value;

		public InternedString(string str) 
		{
			// Every value goes through the global cache, so equal text always ends up as the same
			// reference, which is what the reference comparisons below rely on.
			_value = StringCache.Global.GetString (str);
		}

		#region Private data

		/// <summary>
		/// These counters grow with every implicit conversion and are never reset.
		/// </summary>
		private static long _toStringCount = 0;
		private static long _toInternedCount = 0;

		#endregion

		#region String wrapper mappings

		/// <summary>
		/// Lookups the string as the string class.
		/// </summary>
		/// <value>The length of the as the string.</value>
		public int Length		   
		{ 
			get 
			{ 
				return ((_value != null) && (_value.Length > 0)) ? _value.Length : 0;
			} 
		}
	
		public bool Equals(InternedString other)
		{
			return this == other;
		}
		
		public int CompareTo(InternedString other)
		{
			if (this == other)
				return 0;
			// A null _value sorts before any other.
			return string.Compare(_value, other._value);
		}

		//We maybe want to override this, but we are after a good faith comparison here (so each lookup isn't a string comparison on our end)
		public override bool Equals (object o)
		{
			// Uses reference identity to agree with ==, so two equal strings where one bypassed
			// the cache are not equal.
			return (o != null) && (o is InternedString) && ReferenceEquals(this._value, ((InternedString)o)._value);
		}

 		public override int GetHashCode ()
		{
			// The hash is based on the value, so equal-valued strings hash alike even if == treats
			// them as different.
			return (_value != null) ? _value.GetHashCode () : 0;
		}

		public override string ToString ()
		{
			return string.Format ("[InternedString: Length={0}] {1}", Length, _value);
		}	
		#endregion

		#region Public helpers
		public static bool IsNullOrEmpty(InternedString str)
		{
			return string.IsNullOrEmpty(str._value);
		}

		public bool IsNull()
		{
			return _value == null;
		}

		/// <summary>
		/// Parse the specified string as an InternedString
		/// </summary>
		/// <param name="str">String.</param>
		public static InternedString Parse(string str)
		{
			return new InternedString(str);
		}
		
		public string Substring(int startIndex, int length)
		{
			return _value.Substring(startIndex, length);
		}
		
		public string Substring(int startIndex)
		{
			return _value.Substring(startIndex);
		}

		public string ToLower()
		{
			return _value.ToLower();
		}
		
		public string ToUpper()
		{
			return _value.ToUpper();
		}
		#endregion

		#region Static Members / Operators

		/// <summary>
		/// Represents the empty string. This field is read-only.
		/// </summary>
		public readonly static InternedString Empty = new InternedString(String.Empty);
		/// <summary>
		/// Represents the null string. This field is read-only.
		/// </summary>
		public readonly static InternedString Null = new InternedString (null);

		public static implicit operator string(InternedString n)
		{
			// The counters are incremented without synchronization.
			_toStringCount ++;
			return n._value;
		}

		public static implicit operator InternedString(string s)
		{
			_toInternedCount ++;
			return new InternedString(s);
		}

		public static bool operator ==(InternedString a, InternedString b) 
		{
			// Comparing by reference is enough only because both values came from the same cache;
			// Null equals Null because both references are null.
			return ReferenceEquals (a._value, b._value);
		}

		public static bool operator != (InternedString a, InternedString b) 
		{
			return !ReferenceEquals (a._value, b._value);
		}
		#endregion
	}

	/// <summary>
	/// String caching class that manages a static cache of string references (for cross-object comparison).
	/// </summary>
	public class StringCache
	{
		//Default initial capacity of the cache (number of strings)
		const int DEFAULT_CAPACITY = 1024;

		static StringCache _globalInstance = null;
		Dictionary<string, string> _stringReferences;

		#region ctor
		static StringCache() 
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Zenmetor.StringInterning.StringCache"/> class with a default initial size.
		/// </summary>
		public StringCache()
		{
			Init(DEFAULT_CAPACITY);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Zenmetor.StringInterning.StringCache"/> class.
		/// </summary>
		/// <param name="capacity">The initial number of elements to be stored in the cache (the number of strings, not total amount of memory).</param>
		public StringCache(int capacity)
		{
			Init(capacity);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Global StringCache.
		/// </summary>
		/// <value>The global StringCache (will initialize upon first invocation with default parameters)</value>
		public static StringCache Global
		{
			get 
			{
				// The global cache is created on first use and has no locking, so it is not
				// thread-safe.
				if (_globalInstance == null)
					_globalInstance = new StringCache ();
				return _globalInstance;
			}
		}

		/// <summary>
		/// Initializes the global StringCache.
		/// </summary>
		/// <param name="capacity">Capacity.</param>
		public static void InitGlobal(int capacity)
		{
			// Replacing the global cache means strings interned before the call no longer share
			// references with strings interned after it.
			_globalInstance = new StringCache (capacity);
		}

		/// <summary>
		/// Swaps the reference of the provided string to an equivalent reference in the cache if it exists (or creating a perm. reference for the provided string otherwise)
		/// Example: SwapReference(ref basestring); will attempt to make basestring reference a globally defined reference of the same value, if it exists.
		/// </summary>
		/// <param name="baseline">The string to swap into globally defined string in the cache.</param>
		public void SwapReference(ref string baseline)
		{
			baseline = this.GetString (baseline);
		}

		/// <summary>
		/// Gets an equivalent reference of the provided string if it exists (or creating a perm. reference for the provided string otherwise)
		/// </summary>
		/// <returns>A string that equals the value of 'baseline'</returns>
		/// <param name="baseline">Comparison string for the to-be-returned string.</param>
		public string GetString(string baseline)
		{
			if (baseline == null)
				return null;
			if (baseline.Length == 0)
			{
				// Every empty string maps to the single String.Empty instance without being added
				// to the cache.
				return string.Empty;
			}
			
			string globalReference = null;
			if (!_stringReferences.TryGetValue(baseline, out globalReference))
			{
				globalReference = baseline;
				// The first string seen with a value becomes the canonical one, and entries are
				// never removed.
				_stringReferences.Add(globalReference, globalReference);
			}
			return globalReference;
		}

		/// <summary>
		/// Dumps the cache statistics to the debug output. Only active with the STRINGCACHE_STATISTICS compilation symbol
		/// </summary>
		[Conditional("STRINGCACHE_STATISTICS")]
		public void DumpStats()
		{	
		}
		#endregion

		#region Private methods
		void Init(int initialSize)
		{
			_stringReferences = new Dictionary<string, string>(initialSize);
		}
		#endregion
	}
}
