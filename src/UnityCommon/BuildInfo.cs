using UnityEngine;

namespace RaldeRa.UnityCommon
{
	/// <summary>The build's id and date, kept as the Resources asset "BuildInfo".</summary>
	public class BuildInfo : ScriptableObject
	{
		public string BuildId;
		public string BuildDate;
	}
}
