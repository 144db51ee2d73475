/*
 * Base for the data records: an interned id, a class tag and the IReference the record was cached
 * into. Ordering, equality and hashing use id alone. GetOverrideOrDefault forwards to the
 * reference, so CacheReference must run before any override getter is called.
 */
using System;
using Zenmetor.StringInterning;
namespace Zenmetor.ContractKiller3.Model
{
  public class EntityRef : IComparable, IComparable<EntityRef>, IEquatable<EntityRef>
  {
    public InternedString id;

    public InternedString refClass;
		public IReference reference;

    public string typeName
    {
      get { return GetType().Name; }
    }

    public virtual int CompareTo(EntityRef another)
    {
      // A null argument compares as equal (0) rather than throwing.
      return another == null ? 0 : id.CompareTo(another.id);
    }

    public virtual int CompareTo(object other)
    {
      return CompareTo(other as EntityRef);
    }
	  /// <summary>
	  /// Asks the reference for a value stored under this id and property name, falling back to
	  /// defaultValue.
	  /// </summary>
	  protected T GetOverrideOrDefault<T>(string propertyName, T defaultValue)
	  {
		  return reference.GetOverrideOrDefault(id, propertyName, defaultValue);
	  }
	  public virtual void CacheReference(IReference iReference)
	  {
		  reference = iReference;
	  }
	  public virtual void ClearCache()
	  {
	  }

    public override int GetHashCode()
    {
      return id.GetHashCode();
    }

    public bool Equals(EntityRef other)
    {
      if (ReferenceEquals(null, other))
      {
        return false;
      }
      if (ReferenceEquals(this, other))
      {
        return true;
      }
      return id == other.id;
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }
      if (ReferenceEquals(this, obj))
      {
        return true;
      }
      // Records of different runtime types are unequal even with the same id, though CompareTo
      // still orders them by id.
      if (obj.GetType() != GetType())
      {
        return false;
      }
      return Equals((EntityRef) obj);
    }
  }
}
