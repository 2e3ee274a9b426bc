/*
 * Checks that OrderedDictionary keeps insertion order and keeps it when a key gets its same value
 * again. When a key's value changes, even through Add, the key moves to the end.
 */
using Xunit;

namespace WelbeBex.Xplat.Tests;

public class OrderedDictionaryTests
{
	[Fact]
	public void KeepsInsertionOrder_AndMovesReplacedValuesToTheEnd()
	{
		var one = "1";
		var dictionary = new OrderedDictionary<string, string> { { "a", one }, { "b", "2" }, { "c", "3" } };
		Assert.Equal(new[] { "a", "b", "c" }, dictionary.Keys);

		dictionary["a"] = one;
		Assert.Equal(new[] { "a", "b", "c" }, dictionary.Keys);

		dictionary["a"] = "other";
		Assert.Equal(new[] { "b", "c", "a" }, dictionary.Keys);

		dictionary.Add("b", "4");
		Assert.Equal(new[] { "c", "a", "b" }, dictionary.Keys);
		Assert.Equal(new[] { "3", "other", "4" }, dictionary.Values);
	}
}
