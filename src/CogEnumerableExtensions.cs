using System.Collections.Generic;

public static class CogEnumerableExtensions {
	// The cogs of source that are not among the exceptions.
	public static IEnumerable<T> Pruned<T>(this IEnumerable<T> source, ICollection<CogBehaviour> exceptions) where T : CogBehaviour {
		foreach(T cog in source) {
			if(!exceptions.Contains(cog))
				yield return cog;
		}
	}
}
