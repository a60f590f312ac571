/*
 * Represents one participant in a networked room in a way that does not depend on the network
 * backend. Subclasses supply the identity and a raw property store through three abstract hooks.
 * Typed properties go through GetProperty and SetProperty, which pass each key and its declared
 * type to those hooks. The class also keeps per-player message-id counters, a disconnected flag
 * and a keep-alive timer for networking services to update. It sends TimedOutChanged when the
 * timed-out flag flips.
 */
namespace RaldeRa.ArmelloUnity
{
    using RaldeRa.Common;    

    public abstract class NetworkPlayer
    {
        public class Message
        {
            /// <summary>
            /// Message type sent with the player as its payload each time IsTimedOut actually
            /// changes value.
            /// </summary>
            public class TimedOutChanged : IMessage<TimedOutChanged, NetworkPlayer> { }
        }

        /// <summary>
        /// Keys under which the properties below are held in the backend's per-player store.
        /// </summary>
        public const string PlayerJoinedPublicProperty  = "joined_public";
        public const string PlayerFriendGroupProperty   = "friend_group";
        public const string PlayerReadyProperty         = "ready";
        public const string PlayerDLCItemsProperty      = "dlc_items";
        public const string PlayerFollowIdProperty      = "follow_id";


        public abstract string                  Name        { get; }
        public abstract RaldeRa.ArmelloEngine.NetworkPlayerId Id          { get; }
        public abstract int                     SortOrder   { get; }
        public abstract bool                    IsMaster    { get; }
        public abstract bool                    IsLocal     { get; }

        public int LastMasterMessageId { get; set; }
        public int LastMessageId { get; set; }
        public int LastConfirmedMasterMessageId { get; set; }
        public int LastConfirmedMessageId { get; set; }
        public bool IsDisconnected { get; set; }
        public float TimeSinceKeepAlive { get; set; }

        private bool _isTimedOut;
        public bool IsTimedOut
        {
            get { return _isTimedOut; }
            set
            {
                // A message goes out only on a real change, so assigning the same value again,
                // such as re-flagging an already timed-out player, sends nothing.
                if (_isTimedOut != value)
                {
                    _isTimedOut = value;
                    global::RaldeRa.Common.IMessage<Message.TimedOutChanged, NetworkPlayer>.Send(this);
                }
            }
        }


        public bool IsReady
        {
            get { return GetProperty<bool>(PlayerReadyProperty, false); }
            set { SetProperty(PlayerReadyProperty, value); }
        }

        public bool IsJoinedPublic
        {
            // An absent key reads as true, while IsReady reads false when unset.
            get { return GetProperty<bool>(PlayerJoinedPublicProperty, true); }
            set { SetProperty(PlayerJoinedPublicProperty, value); }
        }

        public string FriendGroup
        {
            get { return GetProperty<string>(PlayerFriendGroupProperty); }
            set { SetProperty(PlayerFriendGroupProperty, value); }
        }
        
        public RaldeRa.ArmelloEngine.NetworkPlayerId FollowId
        {
            // Stored as a long; when unset the read gives 0, so FollowId becomes the id cast from
            // 0.
            get { return (RaldeRa.ArmelloEngine.NetworkPlayerId)GetProperty<long>(PlayerFollowIdProperty); }
            set { SetProperty(PlayerFollowIdProperty, (long)value); }
        }

        public DLCItems DLCItems
        {
            get { return GetProperty<DLCItems>(PlayerDLCItemsProperty); }
            set { SetProperty(PlayerDLCItemsProperty, value); }
        }

        public void SetProperty<T>(string key, T value)
        {
            SetPropertyObject(key, value, typeof(T));
        }

        /// <summary>
        /// A missing key and a stored null both give default(T). For value types the cast unboxes,
        /// so the stored object must be exactly T; for example, an int read as long throws
        /// InvalidCastException.
        /// </summary>
        public T GetProperty<T>(string key)
        {
            object value = GetPropertyObject(key, typeof(T));
            if (value != null)
            {
                return (T)value;
            }
            return default(T);
        }

        /// <summary>
        /// Same lookup, but null yields the caller's defaultValue instead.
        /// </summary>
        public T GetProperty<T>(string key, T defaultValue)
        {
            object value = GetPropertyObject(key, typeof(T));
            if (value != null)
            {
                return (T)value;
            }
            return defaultValue;
        }
        


        protected NetworkPlayer()
        {
        }
        
        public void ClearAllProperties()
        {
            // IsJoinedPublic is written as false rather than cleared, because a cleared key would
            // read back as its default of true.
            IsReady             = false;
            IsJoinedPublic      = false;
            ClearProperty(PlayerFriendGroupProperty);
            ClearProperty(PlayerDLCItemsProperty);
        }

        /// <summary>
        /// Zeroes the counters and timer and clears the timeout, which sends TimedOutChanged if the
        /// flag was set. It then marks the player disconnected.
        /// </summary>
        public virtual void OnRemoteDisconnect()
        {
            LastConfirmedMessageId = 0;
            LastConfirmedMasterMessageId = 0;
            LastMasterMessageId = 0;
            TimeSinceKeepAlive = 0;
            LastMessageId = 0;
            IsTimedOut = false;
            IsDisconnected = true;

        }

        /// <summary>
        /// Same reset as OnRemoteDisconnect, but IsDisconnected is left as it is.
        /// </summary>
        public virtual void OnLeaveRoom()
        {
            LastConfirmedMessageId = 0;
            LastConfirmedMasterMessageId = 0;
            LastMasterMessageId = 0;
            TimeSinceKeepAlive = 0;
            LastMessageId = 0;
            IsTimedOut = false;
        }


        public override string ToString()
        {
            return string.Format("{0}:{1}", Name, Id);
        }

        /// <summary>
        /// The declared type is passed so that backends storing strings can convert values back.
        /// GetPropertyObject returns null for a missing key.
        /// </summary>
        protected abstract void SetPropertyObject(string key, object value, System.Type type);

        protected abstract object GetPropertyObject(string key, System.Type type);

        protected abstract void ClearProperty(string key);
        
    }
}
