/*
 * Binds one data object to a callback so that Delegate() later calls the callback with that
 * object.
 */
using System;
public class RefinedAction
{
	private object data;
	private Action<object> del;

	public RefinedAction(object data, Action<object> del)
	{
		this.data = data;
		this.del = del;
	}

	public void Delegate()
	{
		del(data);
	}
}
