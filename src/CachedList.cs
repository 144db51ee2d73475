/*
 * List whose Add and Remove, while locked, go into pending added and removed lists instead of the
 * list itself; Lock and Unlock both flush them, adds first.
 */
using System.Collections.Generic;

public class CachedList<T> : List<T>
{
	List<T> added;
	List<T> removed;
	bool locked = false;
	
	public CachedList() : base()
	{

	}
	
	/// <summary>
	/// Hides List&lt;T&gt;.Add rather than overriding it, so calls made through a List&lt;T&gt;
	/// reference skip the lock check and the queue.
	/// </summary>
	public new void Add(T item)
	{
		if (locked == false)
		{
			base.Add(item);
			return;
		}
		
		if (added == null)
		{
			added = new List<T>();
		}
		
		added.Add(item);
	}
	
	public new void Remove(T item)
	{
		if (locked == false)
		{
			base.Remove(item);
			return;
		}
		
		if (removed == null)
		{
			removed = new List<T>();
		}
		
		removed.Add(item);
	}	
	
	public void Lock()
	{
		CommitChangesIfAny();
		locked = true;
		
	}
	
	public void Unlock()
	{
		locked = false;
		CommitChangesIfAny();
	}
	
	/// <summary>
	/// Adds apply before removes whatever the call order: a locked Add(x) followed by Remove(x)
	/// leaves the count of x unchanged after the flush.
	/// </summary>
	void CommitChangesIfAny()
	{
		if (added != null && added.Count > 0)
		{
			LangUtils.AddCollection(this, added);
			added.Clear();
		}
		
		if (removed != null && removed.Count > 0)
		{
			for (int a = 0; a < removed.Count; a++)
			{
				base.Remove(removed[a]);
			}
			
			removed.Clear();
		}		
	}
	
	public void AddList(List<T> list)
	{
		if (list != null && list.Count > 0)
		{
			for (int a = 0; a < list.Count; a++)
			{
				this.Add(list[a]);
			}
		}
	}
	
	public void AddCollection(IEnumerable<T> collection)
	{
		if (collection != null)
		{
			foreach(T item in collection)
			{
				this.Add(item);
			}
		}
	}
}
