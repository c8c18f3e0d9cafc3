/*
 * Keeps a singly linked chain of callbacks for resource load events, each wrapping an RsDelegate
 * bound either to a static method of a type or to a method on a target object, named by its method
 * name. Chains grow through mNext with AddInstance or CombineInstances, which use Equals and
 * Contains to drop handlers already present. DynamicInvoke calls every handler from the one it is
 * called on to the tail.
 */
using System;
using UnityEngine;

public class RsResourceEventHandler
{
	public delegate void RsDelegate(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject);

	protected RsDelegate mDelegate;
	protected RsResourceEventHandler mNext;

	// StaticType and Target are mutually exclusive.
	// Exactly one of either must exist.
	protected Type mStaticType;
	protected object mTarget;
	protected string mMethodName = "";

	public RsResourceEventHandler(Type inType, string inMethod)
	{
		mStaticType = inType;
		mMethodName = inMethod;
		// Binds the named static method of inType, so the method must match RsDelegate's signature
		// or CreateDelegate throws.
		mDelegate = (RsDelegate)Delegate.CreateDelegate(typeof(RsDelegate), inType, inMethod);
	}

	public RsResourceEventHandler(object inTarget, string inMethod)
	{
		mTarget = inTarget;
		mMethodName = inMethod;
		mDelegate = (RsDelegate)Delegate.CreateDelegate(typeof(RsDelegate), inTarget, inMethod);
	}

	/// <summary>
	/// A handler for a method given as it is (a method group or a delegate); it equals a handler
	/// made from the same target, or static type, and method name.
	/// </summary>
	public RsResourceEventHandler(RsDelegate inDelegate)
	{
		mTarget = inDelegate.Target;
		// A static method's delegate has a null Target, so its declaring type is kept instead,
		// letting Equals and Find(Type, string) match it.
		mStaticType = (mTarget == null) ? inDelegate.Method.DeclaringType : null;
		mMethodName = inDelegate.Method.Name;
		mDelegate = inDelegate;
	}

	public static RsResourceEventHandler CombineInstances(
		RsResourceEventHandler inFirst,
		RsResourceEventHandler inSecond)
	{
		if(inFirst == null)
		{
			return inSecond;
		}

		if(inSecond == null)
		{
			return inFirst;
		}

		RsResourceEventHandler endOfFirst = inFirst;
		while(endOfFirst.mNext != null)
		{
			endOfFirst = endOfFirst.mNext;
		}

		// Each node of inSecond is relinked onto the tail of inFirst, so following is read before
		// mNext is cleared; nodes equal to one already in inFirst are skipped. With A->B and B->C
		// this yields A->B->C.
		for(RsResourceEventHandler next = inSecond, following = null; next != null; next = following)
		{
			following = next.mNext;
			if(!inFirst.Contains(next))
			{
				endOfFirst.mNext = next;
				endOfFirst = endOfFirst.mNext;
				endOfFirst.mNext = null;
			}
		}

		return inFirst;
	}

	public bool AddInstance(RsResourceEventHandler inOther)
	{
		return AddInstance(inOther, false);
	}

	/// <summary>
	/// Walks to the tail and links inOther there, carrying any chain hanging off inOther; unless
	/// duplicates are allowed, returns false on finding an equal node.
	/// </summary>
	public bool AddInstance(RsResourceEventHandler inOther, bool inAllowDuplicates)
	{
		for(RsResourceEventHandler next = this; next != null; next = next.mNext)
		{
			if(!inAllowDuplicates && next.Equals(inOther))
			{
				return false;
			}

			if(next.mNext == null)
			{
				next.mNext = inOther;
				break;
			}
		}

		return true;
	}

	public bool Contains(RsResourceEventHandler inOther)
	{
		for(RsResourceEventHandler next = this; next != null; next = next.mNext)
		{
			if(next.Equals(inOther))
			{
				return true;
			}
		}

		return false;
	}

	public RsResourceEventHandler Find(Type inType, string inMethod)
	{
		for(RsResourceEventHandler next = this; next != null; next = next.mNext)
		{
			// Only static handlers match here; target handlers are passed over.
			if((next.mStaticType != null) && next.mStaticType.Equals(inType) && next.mMethodName.Equals(inMethod))
			{
				return next;
			}
		}

		return null;
	}

	public RsResourceEventHandler Find(object inTarget, string inMethod)
	{
		for(RsResourceEventHandler next = this; next != null; next = next.mNext)
		{
			if((next.mTarget != null) && next.mTarget.Equals(inTarget) && next.mMethodName.Equals(inMethod))
			{
				return next;
			}
		}

		return null;
	}

	public void DynamicInvoke(
		string inURL,
		RsResourceLoadEvent inEvent,
		float inProgress,
		object inObject)
	{
		for(RsResourceEventHandler next = this; next != null; next = next.mNext)
		{
			// all of the parameters may not be used, depending on the target
			// or static type's method

			// NOTE: Mono's DynamicInvoke works, but is super, super, super slow

			// use Invoke instead
			if(next.mDelegate != null)
			{
				next.mDelegate.Invoke(inURL, inEvent, inProgress, inObject);
			}
		}
	}

	public override bool Equals(object inObject)
	{
		RsResourceEventHandler rheObject = (RsResourceEventHandler)inObject;

		if(rheObject != null)
		{
			// A static handler and a target handler never compare equal, and the bound delegate
			// itself is ignored.
			if((mStaticType != null) && (rheObject.mStaticType != null))
			{
				if(mStaticType.Equals(rheObject.mStaticType) && (mMethodName == rheObject.mMethodName))
				{
					return true;
				}
			}
			else if((mTarget != null) && (rheObject.mTarget != null))
			{
				if(mTarget.Equals(rheObject.mTarget) && (mMethodName == rheObject.mMethodName))
				{
					return true;
				}
			}
		}

		return false;
	}
}
