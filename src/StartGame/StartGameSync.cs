/*
 * Shares a start-game flag through a Normcore model and, once it is true, hides the lobby screen
 * and enables the camera each frame. The flag is copied into _startGame when a model is attached
 * and on every change. A fresh model is seeded from that field, which holds the last copied value
 * or false before any model.
 */
using Lobby;
using Normal.Realtime;
using UnityEngine;

namespace StartGame
{
    public class StartGameSync : RealtimeComponent<StartGameSyncModel>
    {
        private bool _startGame;
        private LobbyManager _lobbyManager;
        private CameraController _cameraController;

        private void Awake()
        {
            // Both lookups run once here, and Update dereferences both, so each object must exist
            // in the scene when this component wakes.
            _lobbyManager = FindObjectOfType<LobbyManager>();
            _cameraController = FindObjectOfType<CameraController>();
        }

        protected override void OnRealtimeModelReplaced(StartGameSyncModel previousModel, StartGameSyncModel currentModel)
        {
            // Unsubscribe from events
            if (previousModel != null)
            {
                previousModel.startGameDidChange -= StartGameDidChange;
            }

            if (currentModel != null)
            {
                if (currentModel.isFreshModel)
                {
                    currentModel.startGame = _startGame;
                }

                UpdateStartGame();
                currentModel.startGameDidChange += StartGameDidChange;
            }
        }

        private void StartGameDidChange(StartGameSyncModel model, bool value)
        {
            UpdateStartGame();
        }

        private void UpdateStartGame()
        {
            // This field only feeds the seeding of a later fresh model; Update reads the model
            // directly.
            _startGame = model.startGame;
        }

        public void SetStartGame(bool startGame)
        {
            // Requires an attached model, and once true is stored, the check in Update starts
            // acting.
            model.startGame = startGame;
        }

        /// <summary>
        /// Acts every frame while the flag is set, calling EnableCamera each time. Clearing the
        /// flag never shows the lobby again. There is no model until the room is joined.
        /// </summary>
        private void Update()
        {
            if (model != null && model.startGame)
            {
                _lobbyManager._lobbyScreen.SetActive(false);
                _cameraController.EnableCamera();
            }
        }
    }
}
