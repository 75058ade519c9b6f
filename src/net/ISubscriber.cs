/*
 * Subscription contract with a write-only handler that takes object arrays, plus an Unsubscribe
 * method.
 */
using System;

public interface ISubscriber
{
	Action<object[]> Handler
	{
		set;
	}

	void Unsubscribe();
}
