using RentaBex.Common.Plugin.Domain.Data;
using RentaBex.Common.Plugin.Manager.Random;
using RentaBex.Common.Plugin.Utils;
using RentaBex.PlayReal.Plugin.Manager.Persistence;
using RentaBex.PlayReal.Plugin.Network;
using UnityEngine;

namespace RentaBex.PlayReal.Plugin.Manager
{
    using ConnectionState = RentaBex.PlayReal.Plugin.Network.ConnectionState;
    public class PlayRealManager : MonoBehaviour
    {
        #region public or serialized members

        public static PlayRealManager Instance;

        public ServerConnection ServerConnection;

        [HideInInspector]
        public RentaBex.PlayReal.Plugin.Manager.Persistence.Persistence Persistence;

        public NetworkParameters NetworkParameters;

        public bool LogServerConnectionEnabled = true;

        public bool LogLogicEnabled = true;


        #endregion

        #region MonoBehaviour methods


        private void OnEnable()
        {
            if (Instance == null)
            {
                Instance = this;

                DontDestroyOnLoad(gameObject);

                ServerConnection = new ServerConnection(NetworkParameters);
                Persistence = new Plugin.Manager.Persistence.Persistence();


                RandomManager.Init(new RandomManagerUnity());
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void OnApplicationQuit()
        {
            if (ServerConnection != null)
            {
                ServerConnection.Disconnect();
                ServerConnection.Dispose();
                ServerConnection = null;
            }
        }

#if UNITY_IPHONE || UNITY_ANDROID
        private void OnApplicationPause(bool pauseStatus)
        {



            if (ServerConnection.ConnectionState != ConnectionState.NotInitialized)
            {
                // pause the app, disconnect the socket
                if (pauseStatus && ServerConnection.ConnectionState >= ConnectionState.Connecting)
                {
                    ServerConnection.Disconnect();
                }
                else if (pauseStatus == false && ServerConnection.ConnectionState < ConnectionState.Connecting)
                {
                    ServerConnection.Reconnect();
                }
            }
        }
#endif

        private void OnDestroy()
        {
            AsmoLogger.Debug("PlayRealManager", "Destroying the PlayRealManager");
        }
        #endregion
    }
}
