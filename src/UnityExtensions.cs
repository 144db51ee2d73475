using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public static class UnityExtensions {

	#region Transform extensions
	public static Transform SetPosition(this Transform t, float x, float y, float z)
	{
		t.position = new Vector3(x, y, z);
		return t;
	}

	public static Transform SetX(this Transform t, float x)
	{
		Vector3 pos = t.position;
		t.position = new Vector3(x, pos.y, pos.z);
		return t;
	}

	public static Transform SetY(this Transform t, float y)
	{
		Vector3 pos = t.position;
		t.position = new Vector3(pos.x, y, pos.z);
		return t;
	}

	public static Transform SetZ(this Transform t, float z)
	{
		Vector3 pos = t.position;
		t.position = new Vector3(pos.x, pos.y, z);
		return t;
	}

	public static Transform SetLocalPosition(this Transform t, float x, float y, float z)
	{
		t.localPosition = new Vector3(x, y, z);
		return t;
	}
	
	public static Transform SetLocalX(this Transform t, float x)
	{
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(x, pos.y, pos.z);
		return t;
	}
	
	public static Transform SetLocalY(this Transform t, float y)
	{
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(pos.x, y, pos.z);
		return t;
	}
	
	public static Transform SetLocalZ(this Transform t, float z)
	{
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(pos.x, pos.y, z);
		return t;
	}

	public static Transform SetLocalScale(this Transform t, float x, float y, float z)
	{
		t.localScale = new Vector3(x, y, z);
		return t;
	}

	public static Transform SetLocalScale(this Transform t, float xyz)
	{
		t.localScale = new Vector3(xyz, xyz, xyz);
		return t;
	}
	#endregion
	#region GameObject extensions

	/// <summary>
	/// Destroys all the children of this GameObject.
	/// </summary>
	/// <param name="t">A Tranform (to be used as an extension on both transform and gameobject by using (gameObject.transform.DestroyChildren)</param>
	public static void DestroyChildren(this Transform t)
	{
		// Removing the parent right away lowers childCount, which lets this loop end even though
		// Destroy only takes effect later.
		while(t.childCount > 0)
		{
			Transform child = t.GetChild(0);
			// Deactivating first stops the child from running for the rest of the frame, before
			// the deferred destroy happens.
			child.gameObject.SetActive(false);
			child.parent = null;
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Resets the local coordinates and local rotation of this transform to the identity.
	/// </summary>
	public static void Reset(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
		t.localRotation = Quaternion.identity;
	}
	#endregion
	#region Material extensions
	/// <summary>
	/// Enables the keyword (shadersense magic)
	/// </summary>
	/// <param name="m">Material</param>
	/// <param name="keyword">Keyword.</param>
	public static void EnableKeyword(this Material m, string keyword)
	{
		// The set keeps an existing keyword from being listed twice.
		HashSet<string> keywords = new HashSet<string>(m.shaderKeywords);
		keywords.Add(keyword);
		m.shaderKeywords = keywords.ToArray();
	}
	#endregion
	#region Array/List/Linq extensions
	
	/// <summary>
	/// Adds a .GetRandom method to any IEnumerable< T>.
	/// </summary>
	/// <returns>The random element in the array</returns>
	/// <param name="en">En.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T GetRandom<T>(this IEnumerable<T> en) { return en.ToArray().GetRandom<T>(); }

	/// <summary>
	/// Gets a random item from the given items.
	/// </summary>
	/// <returns>The random element in the array</returns>
	/// <param name="array">IList.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T GetRandom<T>(params T[] array) { return array.GetRandom(); }

	/// <summary>
	/// Adds a .GetRandom method to any List< T>.
	/// </summary>
	/// <returns> The random element in the array</returns>
	/// <param name="list">List.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T GetRandom<T>(this List<T> list) { return ((IList<T>)list).GetRandom(); }

	/// <summary>
	/// Gets a random item from the IList<T>
	/// </summary>
	/// <param name="list">List.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T GetRandom<T>(this IList<T> list)
	{
		// Random.Range with int bounds excludes the upper bound, so the index lies in 0..Count-1;
		// an empty list returns default(T).
		return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : default(T); 
	}
	
	/// <summary>
	/// method Joins two ienumerables into a new one
	/// </summary>
	/// <param name="first">The first IEnumerable sequence</param>
	/// <param name="second">The second IEnumerable sequence</param>
	/// <param name="resultSelector">The mapping method that takes two values of both sequences and returns an element of the new one</param>
	public static IEnumerable<TResult> Zip<TFirst,TSecond,TResult>(this IEnumerable<TFirst> first,IEnumerable<TSecond> second,Func<TFirst,TSecond,TResult> resultSelector)
	{
		if (first == null) throw new ArgumentNullException("first");
		if (second == null) throw new ArgumentNullException("second");
		if (resultSelector == null) throw new ArgumentNullException("resultSelector");
		
		// The argument checks run when Zip is called, not deferred until the sequence is
		// enumerated as they would be inside an iterator.
		return CreateZipIterator<TFirst,TSecond,TResult>(first,second,resultSelector);
	}
	
	//Zip implementation
	static IEnumerable<TResult> CreateZipIterator<TFirst,TSecond,TResult>(IEnumerable<TFirst> first,IEnumerable<TSecond> second,Func<TFirst,TSecond,TResult> selector)
	{
		using (var first_enumerator = first.GetEnumerator())
		using (var second_enumerator = second.GetEnumerator())
			while (first_enumerator.MoveNext() && second_enumerator.MoveNext()) yield return selector(first_enumerator.Current,second_enumerator.Current);
	}
	#endregion
	#region Object / struct extensions

	/*
	 * This method returns the next value from an enum; 
	 * The way to use it is : 
	 * enum Enum {A, B, Last};
	 * var B = A.Next()
	 *  So it considers the enum to be a circular list (while default use is not)
	 * 
	 */
	public static T Next<T>(this T e) where T : struct, IConvertible {
		// If an enum has duplicate underlying values, IndexOf finds the first one, so cycling may
		// skip names.
		T[] Arr = (T[]) Enum.GetValues (e.GetType ());
		// The modulo wraps around, so for {A, B, Last} calling Next on Last gives A.
		return Arr [(Array.IndexOf<T> (Arr, e) + 1) % Arr.Length];
	}
	#endregion
	
}
