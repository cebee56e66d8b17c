/*
 * Checks the store that pools objects by key: items added under a key come out once each, in
 * order, until they are returned, and an unknown key gives null.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HashPullTests
{
	// Job 17: pooled objects by key.
	[Fact]
	public void PoolsObjectsByKey ()
	{
		HashPull<string> pull = new HashPull<string> ();
		GameObject a = new GameObject ("a"), b = new GameObject ("b"), c = new GameObject ("c");
		pull.Add ("food", a);
		pull.Add ("food", b);
		pull.Add ("bot", c, true);

		Assert.Same (a, pull.GetItem ("food"));
		Assert.Same (b, pull.GetItem ("food"));
		Assert.Null (pull.GetItem ("food"));
		// An item added with true as its third argument is not handed out by GetItem.
		Assert.Null (pull.GetItem ("bot"));

		pull.ReturnInPull ("food", b);
		Assert.Same (b, pull.GetItem ("food"));

		Assert.Equal (new List<GameObject> { a, b }, pull.GetItems ("food"));
		Assert.Equal (2, pull.Count);
		Assert.Null (pull.GetItems ("player"));
		Assert.Null (pull.GetItem ("player"));
	}
}
