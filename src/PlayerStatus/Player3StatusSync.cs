using Normal.Realtime;
using TMPro;
using UnityEngine;

namespace PlayerStatus
{
    public class Player3StatusSync : RealtimeComponent<Player3StatusSyncModel>
    {
        private TextMeshProUGUI _player3Status;

        private void Awake()
        {
            _player3Status = GetComponent<TextMeshProUGUI>();
        }

        protected override void OnRealtimeModelReplaced(Player3StatusSyncModel previousModel, Player3StatusSyncModel currentModel)
        {
            // Unsubscribe from events
            if (previousModel != null)
            {
                // Unhooking the old model means a replaced model can no longer write into this
                // label.
                previousModel.player3StatusDidChange -= Player3StatusDidChange;
            }

            if (currentModel != null)
            {
                if (currentModel.isFreshModel)
                {
                    // A model that is not fresh already holds a value, so only a fresh one
                    // receives the label text.
                    currentModel.player3Status = _player3Status.text;
                }

                UpdateTextMeshProString();
                currentModel.player3StatusDidChange += Player3StatusDidChange;
            }
        }

        private void Player3StatusDidChange(Player3StatusSyncModel model, string value)
        {
            UpdateTextMeshProString();
        }

        private void UpdateTextMeshProString()
        {
            _player3Status.text = model.player3Status;
        }

        public void SetPlayerStatus(string player3Status)
        {
            model.player3Status = player3Status;
        }
    }
}
