/*
 * Wraps an int as its own id type, so ids mix with plain ints only through explicit casts. The
 * default value, whose inner int is zero, is Invalid. Equality, hashing, ordering and ToString all
 * follow the wrapped int. Equality also accepts a plain int, both as the right side of == and !=
 * and as a boxed int in Equals.
 */
using System;

namespace RaldeRa.ArmelloEngine
{
    [Serializable]
    public struct InstanceId : IComparable<InstanceId>
    {
        private int _id;

        private InstanceId(int id) { _id = id; }
        public static readonly InstanceId Invalid = default(InstanceId);

        public int CompareTo(InstanceId other)
        {
            // The sign of the difference gives the order: ids 3 and 7 give -4, so 3 sorts first.
            return _id - other._id;
        }

        public override int GetHashCode()
        {
            return _id;
        }

        public override bool Equals(object other)
        {
            if (other is InstanceId)
            {
                return ((InstanceId)other)._id == _id;
            }
            else if (other is int)
            {
                return (int)other == _id;
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            return _id.ToString();
        }

        public static explicit operator InstanceId(int id) { return new InstanceId(id); }
        public static explicit operator int(InstanceId id) { return id._id; }

        public static bool operator ==(InstanceId id0, InstanceId id1) { return id0._id == id1._id; }
        public static bool operator !=(InstanceId id0, InstanceId id1) { return id0._id != id1._id; }

        public static bool operator ==(InstanceId id0, int id1) { return id0._id == id1; }
        public static bool operator !=(InstanceId id0, int id1) { return id0._id != id1; }
    }
}
