using UnityEngine;
using UnityEngine.UI;

namespace Client.Frontend
{
    /// <summary>
    /// The games the master server lists, asked for each time the screen is shown: one row a host.
    /// Choosing a row joins that game as a server id given at start does.
    /// </summary>
    public class ServerListScreen : MenuScreen
    {
        /// <summary>
        /// A row: a button with a Text child, copied under ListRoot.
        /// </summary>
        public Button HostPrefab;
        public Transform ListRoot;

        private MasterServerClient m_MasterServer;

        void OnEnable()
        {
            foreach (Transform row in ListRoot)
                Destroy(row.gameObject);
            m_MasterServer = new MasterServerClient();
            m_MasterServer.OnReceivedHost += AddHost;
            m_MasterServer.Start();
            m_MasterServer.GetServerList();
        }

        void Update()
        {
            m_MasterServer.Update();
        }

        void OnDisable()
        {
            m_MasterServer.Stop();
        }

        void AddHost(ServerHost host, long hostId)
        {
            var row = Instantiate(HostPrefab, ListRoot);
            row.GetComponentInChildren<Text>().text = host.Name + " (" + host.PlayerCount + ")";
            row.onClick.AddListener(() => Join(hostId));
        }

        void Join(long hostId)
        {
            ServerSettings.SetCurrentServer(hostId, false);
            ServerSettings.SetGameVisibility(EGameVisibility.Friends);
            LoadingScreen.Instance.LoadScene("Client");
        }
    }
}
