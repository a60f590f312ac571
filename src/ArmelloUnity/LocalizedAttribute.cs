using System;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>Marks a field that holds a string table key rather than text.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class LocalizedAttribute : Attribute
	{
	}
}
