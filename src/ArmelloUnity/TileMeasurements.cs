/*
 * Precomputes a hex tile's six corner offsets from its size by rotating a point half the width
 * along x around the y axis in 60-degree steps.
 */
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	public struct TileMeasurements
	{
		/// <summary>
		/// Calling this() zeroes the struct so the auto-property setters may run.
		/// </summary>
		public TileMeasurements(Vector2 tileSize) : this()
		{
			Size = tileSize;

			CornerOffset = new Vector3(Width / 2, 0, 0);
			CornerOffsets = new Vector3[6];
			for (int i = 0; i < 6; i++)
			{
				CornerOffsets[i] = Quaternion.Euler(0, 60 * i, 0) * CornerOffset;
			}
		}

		public Vector2 Size { get; private set; }
		public float Width { get { return Size.x; } }
		public float Height { get { return Size.y; } }
		public Vector3 CornerOffset { get; private set; }
		public Vector3[] CornerOffsets { get; private set; }

		public Vector3 GetCornerOffset(int index)
		{
			return CornerOffsets[index];
		}
	
		public override string ToString()
		{
			return string.Format("[TileMeasurements: Size={0}, Width={1}, Height={2}, CornerOffset={3}]", Size, Width, Height, CornerOffset);
		}
	}
}
