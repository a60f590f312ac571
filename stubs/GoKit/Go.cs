// Stand-in for the GoKit tween library: the tweens that are running, and killing them all.
using System.Collections.Generic;

public static class Go
{
	internal static readonly List<object> Tweens = new List<object>();

	public static void killAllTweens()
	{
		Tweens.Clear();
	}
}
