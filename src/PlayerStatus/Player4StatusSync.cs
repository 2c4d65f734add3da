using Normal.Realtime;
using TMPro;
using UnityEngine;

namespace PlayerStatus
{
    public class Player4StatusSync : RealtimeComponent<Player4StatusSyncModel>
    {
        private TextMeshProUGUI _player4Status;

        private void Awake()
        {
            _player4Status = GetComponent<TextMeshProUGUI>();
        }

        protected override void OnRealtimeModelReplaced(Player4StatusSyncModel previousModel, Player4StatusSyncModel currentModel)
        {
            // Unsubscribe from events
            if (previousModel != null)
            {
                // Without this unsubscribe, a replaced model would keep pushing its values into
                // the label.
                previousModel.player4StatusDidChange -= Player4StatusDidChange;
            }

            if (currentModel != null)
            {
                if (currentModel.isFreshModel)
                {
                    // Seeding only fresh models keeps an existing value from being replaced by
                    // this client's label text.
                    currentModel.player4Status = _player4Status.text;
                }

                UpdateTextMeshProString();
                currentModel.player4StatusDidChange += Player4StatusDidChange;
            }
        }

        private void Player4StatusDidChange(Player4StatusSyncModel model, string value)
        {
            UpdateTextMeshProString();
        }

        private void UpdateTextMeshProString()
        {
            _player4Status.text = model.player4Status;
        }

        public void SetPlayerStatus(string player4Status)
        {
            model.player4Status = player4Status;
        }
    }
}
