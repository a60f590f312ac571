/*
 * Describes a room or lobby without tying it to a backend and gives typed access to its
 * properties. GetProperty and SetProperty pass each key and its declared type to the two public
 * abstract hooks. A missing or null value reads as default(T) or as the given default. The
 * unboxing cast needs the stored object to be exactly T.
 */
namespace RaldeRa.ArmelloUnity
{
    public abstract class NetworkRoom
    {
        public abstract string  Name            { get; set; }
        public abstract int     MaxPlayers      { get; set; }
        public abstract int     NumPlayers      { get; }
        public abstract bool    IsOpen          { get; set; }
        public abstract bool    IsPublic        { get; set; }
        public abstract string  Version         { get; set; }

        public abstract bool HasProperty(string key);

        public void SetProperty<T>(string key, T value)
        {
            SetPropertyObject(key, value, typeof(T));
        }

        public T GetProperty<T>(string key)
        {
            object value = GetPropertyObject(key, typeof(T));
            if (value != null)
            {
                return (T)value;
            }
            return default(T);
        }

        public T GetProperty<T>(string key, T defaultValue)
        {
            object value = GetPropertyObject(key, typeof(T));
            if (value != null)
            {
                return (T)value;
            }
            return defaultValue;
        }

        protected NetworkRoom()
        {
        }

        public abstract void SetPropertyObject(string key, object value, System.Type type);
        public abstract object GetPropertyObject(string key, System.Type type);
    }
}
