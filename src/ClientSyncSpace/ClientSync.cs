using UnityEngine;
using Normal.Realtime;

namespace ClientSyncSpace
{
    /// <summary>
    /// Normcore wrapper around the shared client model. Writes to model are synced to everyone in
    /// the room.
    /// </summary>
    public class ClientSync : RealtimeComponent<ClientSyncModel>
    {
        // Increase player count in screens 
        public void IncreaseActiveClients(int by)
        {
            model.activeClients += by;
            // maxClients only ever grows. Three joins and then one leave give active 2 and max 3.
            model.maxClients += by;
        }

        // Decrease player count in screens by one after disconnecting from room
        public void DecreaseActiveClients(int by)
        {
            model.activeClients -= by;
            Debug.Log("Decrease active client");
        }

        // Get maximum players
        public int GetMaxClients()
        {
            return model.maxClients;
        }

        // Get available players
        public int GetActiveClients()
        {
            return model.activeClients;
        }

        // Set game started model to either true or false depending on passed bool
        public void SetGameStarted(bool started)
        {
            model.gameStarted = started;
        }

        public bool GetGameStarted()
        {
            return model.gameStarted;
        }
    }
}
