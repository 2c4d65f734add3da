/*
 * Runs the four-slot lobby screen. ChangeStatusOfPlayer gives the local client's slot the entered
 * status, its "you" tag and the start button, and Update checks all four labels every frame. The
 * first time a label shows the entered status, Update counts that slot locally, raises the shared
 * ClientSync count if the slot is this client's, and writes the status to the slot's sync object.
 * A start press sets a flag that Update then sends every frame.
 */
using UnityEngine;
using ClientSyncSpace;
using PlayerStatus;
using StartGame;
using TMPro;

namespace Lobby
{
    public class LobbyManager : MonoBehaviour
    {
        // Variable declaration

        [SerializeField] public GameObject _lobbyScreen;
        [SerializeField] TextMeshProUGUI _player1Status;
        [SerializeField] TextMeshProUGUI _player2Status;
        [SerializeField] TextMeshProUGUI _player3Status;
        [SerializeField] TextMeshProUGUI _player4Status;
        [SerializeField] GameObject youTagBlue;
        [SerializeField] GameObject youTagYellow;
        [SerializeField] GameObject youTagGreen;
        [SerializeField] GameObject youTagRed;
        [SerializeField] GameObject startButton;
        /// <summary>
        /// Counts the slots this client has seen reach the entered status, from 0 up to 4. It is
        /// local and not synced.
        /// </summary>
        public int clientCount;
        private string _enteredStatus = "entered";
        /// <summary>
        /// One flag per slot stops Update from handling the same label twice. Once a flag is set,
        /// nothing here clears it.
        /// </summary>
        private bool enteredFirstName;
        private bool enteredSecondName;
        private bool enteredThirdName;
        private bool enteredFourthName;
        public ClientSync _clientSync;
        private bool _startGame;

        // Get status sync objects
        PlayerStatusSync _playerStatusSync;
        Player2StatusSync _player2StatusSync;
        Player3StatusSync _player3StatusSync;
        Player4StatusSync _player4StatusSync;
        /// <summary>
        /// Stays null until ChangeStatusOfPlayer receives an id from 0 to 3.
        /// </summary>
        StartGameSync _startGameSync;

        /// <summary>
        /// These lookups run once, so each sync component must already be in the scene when this
        /// wakes.
        /// </summary>
        void Awake()
        {
            // Initialize client count
            clientCount = 0;
            // Initialize booleans to false
            enteredFirstName = false;
            enteredSecondName = false;
            enteredThirdName = false;
            enteredFourthName = false;

            // Retrieve objects
            _clientSync = GameObject.FindObjectOfType<ClientSync>();
            _playerStatusSync = GameObject.FindObjectOfType<PlayerStatusSync>();
            _player2StatusSync = GameObject.FindObjectOfType<Player2StatusSync>();
            _player3StatusSync = GameObject.FindObjectOfType<Player3StatusSync>();
            _player4StatusSync = GameObject.FindObjectOfType<Player4StatusSync>();
        }

        // Update is called once per frame
        void Update()
        {
            // Check whether player has entered a status and set that status on model to sync
            if (!enteredFirstName && _enteredStatus == _player1Status.text)
            {
                // Each slot is counted at most once per manager. The flag set below stops the same
                // label from being counted again on the next frame. Only the client whose "you" tag
                // marks the slot raises the shared count, so each player is counted once.
                if (youTagBlue.activeSelf) _clientSync.IncreaseActiveClients(1);
                enteredFirstName = true;
                // Example: this client is in slot 2 and slots 1 and 2 both show the entered
                // status. clientCount reaches 2, but the shared active and max counts rise by only
                // 1, from the yellow slot.
                clientCount++;
                _playerStatusSync.SetPlayerStatus(_enteredStatus);
                _player1Status.text = _enteredStatus;
            }
            // The other slots repeat the same steps with their own label, tag, flag and sync
            // object.
            if (!enteredSecondName && _enteredStatus == _player2Status.text)
            {
                if (youTagYellow.activeSelf) _clientSync.IncreaseActiveClients(1);
                enteredSecondName = true;
                clientCount++;
                _player2StatusSync.SetPlayerStatus(_enteredStatus);
                _player2Status.text = _enteredStatus;
            }
            if (!enteredThirdName && _enteredStatus == _player3Status.text)
            {
                if (youTagGreen.activeSelf) _clientSync.IncreaseActiveClients(1);
                enteredThirdName = true;
                clientCount++;
                _player3StatusSync.SetPlayerStatus(_enteredStatus);
                _player3Status.text = _enteredStatus;
            }
            if (!enteredFourthName && _enteredStatus == _player4Status.text)
            {
                if (youTagRed.activeSelf) _clientSync.IncreaseActiveClients(1);
                enteredFourthName = true;
                clientCount++;
                _player4StatusSync.SetPlayerStatus(_enteredStatus);
                _player4Status.text = _enteredStatus;
            }

            // After a start press this resends true every frame. It depends on
            // ChangeStatusOfPlayer having found _startGameSync first.
            if (_startGame)
            {
                _startGameSync.SetStartGame(_startGame);
            }
        }

        /// <summary>
        /// Claims the local client's slot: ids 0 to 3 map to blue, yellow, green and red, and any
        /// other id changes nothing. The next Update sees the new label, then counts and syncs the
        /// slot.
        /// </summary>
        public void ChangeStatusOfPlayer(int clientID)
        {
            //Change status of player depending on id
            if (clientID == 0)
            {
                _player1Status.text = _enteredStatus;
                youTagBlue.SetActive(true);
                startButton.SetActive(true);
                // Looked up only after a slot is claimed, so an unclaimed client has no
                // StartGameSync.
                _startGameSync = GameObject.FindObjectOfType<StartGameSync>();
            }
            else if (clientID == 1)
            {
                _player2Status.text = _enteredStatus;
                youTagYellow.SetActive(true);
                startButton.SetActive(true);
                _startGameSync = GameObject.FindObjectOfType<StartGameSync>();
            }
            else if (clientID == 2)
            {
                _player3Status.text = _enteredStatus;
                youTagGreen.SetActive(true);
                startButton.SetActive(true);
                _startGameSync = GameObject.FindObjectOfType<StartGameSync>();
            }
            else if (clientID == 3)
            {
                _player4Status.text = _enteredStatus;
                youTagRed.SetActive(true);
                startButton.SetActive(true);
                _startGameSync = GameObject.FindObjectOfType<StartGameSync>();
            }
        }

        // When the start button is pressed, mark the game as started
        public void StartGameButtonPressed()
        {
            // The flag reaches StartGameSync on the next Update, while the game-started state goes
            // to ClientSync at once.
            _startGame = true;
            _clientSync.SetGameStarted(true);
        }
    }
}
