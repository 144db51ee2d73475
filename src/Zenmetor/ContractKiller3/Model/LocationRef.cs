/*
 * Grid position record whose equality and hash use x and y only and ignore id, unlike its base.
 */
namespace Zenmetor.ContractKiller3.Model
{
  public class LocationRef : EntityRef
  {
  	public int x;
  	public int y;

  	protected bool Equals(LocationRef other)
  	{
  		return x == other.x && y == other.y;
  	}

  	public override bool Equals(object obj)
  	{
  		if (ReferenceEquals(null, obj)) return false;
  		if (ReferenceEquals(this, obj)) return true;
  		if (obj.GetType() != GetType()) return false;
  		return Equals((LocationRef) obj);
  	}

  	public override int GetHashCode()
  	{
  		unchecked
  		{
  			// For example, x=1 and y=2 give 397 ^ 2 = 399. Unchecked lets large products wrap
  			// instead of throwing under checked arithmetic.
  			return (x*397) ^ y;
  		}
  	}
  }
}
