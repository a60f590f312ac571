/*
 * Creates a private room whose name is RoomCodePrefix followed by random digits, using the
 * inherited CreateRoomCoroutine. If creation fails because the name already exists, the running
 * attempt is stopped and a fresh code is tried. Any other error disconnects with a room-creation
 * message.
 */
using RaldeRa.UnityCommon;

namespace RaldeRa.ArmelloUnity
{
    public class CreatePrivateRoomState : CreateRoomState
    {
        #region --- State Handling ---

        public CreatePrivateRoomState()
        {
        }
        
        public override void StateEnter()
        {
            base.StateEnter();

            string roomName = GetRandomRoomNameWithCode();
            StartCoroutine(CreateRoomCoroutine(roomName));
        }

        public override void StateExit()
        {
            base.StateExit();
        }

        protected override void OnCreateRoomFailed(NetworkErrorCode error)
        {
            // Each name collision draws a new code, with no retry limit.
            if(error == NetworkErrorCode.RoomNameAlreadyExists)
            {
                // Try again
                StopAllCoroutines();
                string roomName = GetRandomRoomNameWithCode();
                StartCoroutine(CreateRoomCoroutine(roomName));
            }
            else
            {
                DisconnectWithError(StringTable.Strings.MP_MSG_ROOM_CREATE_FAILED);
            }
        }

        #endregion

        #region --- Utility ---

        /// <summary>
        /// Each character is an independent digit from 0 to 9, so leading zeros can occur: len 4
        /// might give "0372". A len of 0 or less gives an empty string.
        /// </summary>
        public static string GetRandomDigitString(int len)
        {
            string result = string.Empty;
            for(int i = 0; i < len; ++i)
            {
                result += UnityEngine.Random.Range(0, 10).ToString();
            }
            return result;
        }

        public static string GetRandomRoomNameWithCode()
        {
            return MultiplayerController.RoomCodePrefix + GetRandomDigitString(MultiplayerController.RoomCodeNumDigits);
        }

        #endregion
    }
}
