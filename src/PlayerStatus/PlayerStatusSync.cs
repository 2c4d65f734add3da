/*
 * Mirrors a status string held in a Normcore model onto the TextMeshProUGUI on this object. On
 * attach, a fresh model is filled with the label's current text, and the label is then set from
 * the model. Every subsequent change event from the model writes its value back to the label.
 */
using Normal.Realtime;
using TMPro;
using UnityEngine;

namespace PlayerStatus
{
    public class PlayerStatusSync : RealtimeComponent<PlayerStatusSyncModel>
    {
        private TextMeshProUGUI _playerStatus;

        private void Awake()
        {
            _playerStatus = GetComponent<TextMeshProUGUI>();
        }

        protected override void OnRealtimeModelReplaced(PlayerStatusSyncModel previousModel, PlayerStatusSyncModel currentModel)
        {
            // Unsubscribe from events
            if (previousModel != null)
            {
                // Removing the handler from the previous model keeps stale models from changing
                // the label.
                previousModel.playerStatusDidChange -= PlayerStatusDidChange;
            }

            if (currentModel != null)
            {
                if (currentModel.isFreshModel)
                {
                    // Only a fresh model is overwritten with local text; an existing model's value
                    // is shown instead.
                    currentModel.playerStatus = _playerStatus.text;
                }

                UpdateTextMeshProString();
                currentModel.playerStatusDidChange += PlayerStatusDidChange;
            }
        }

        private void PlayerStatusDidChange(PlayerStatusSyncModel model, string value)
        {
            UpdateTextMeshProString();
        }

        private void UpdateTextMeshProString()
        {
            _playerStatus.text = model.playerStatus;
        }

        public void SetPlayerStatus(string playerStatus)
        {
            model.playerStatus = playerStatus;
        }
    }
}
