/*
 * Keeps a player status string in step between a Normcore model and the TextMeshProUGUI on the
 * same object. When a model is attached, a fresh one is seeded from the label's current text and
 * the label is redrawn from the model. After that, each change event on the model rewrites the
 * label.
 */
using Normal.Realtime;
using TMPro;
using UnityEngine;

namespace PlayerStatus
{
    public class Player2StatusSync : RealtimeComponent<Player2StatusSyncModel>
    {
        private TextMeshProUGUI _player2Status;

        private void Awake()
        {
            _player2Status = GetComponent<TextMeshProUGUI>();
        }

        protected override void OnRealtimeModelReplaced(Player2StatusSyncModel previousModel, Player2StatusSyncModel currentModel)
        {
            // Unsubscribe from events
            if (previousModel != null)
            {
                // Dropping the handler from the outgoing model stops its later changes from
                // overwriting the label.
                previousModel.player2StatusDidChange -= Player2StatusDidChange;
            }

            if (currentModel != null)
            {
                if (currentModel.isFreshModel)
                {
                    // Only a newly created model takes the local text, so a model that already has
                    // a value keeps it.
                    currentModel.player2Status = _player2Status.text;
                }

                UpdateTextMeshProString();
                currentModel.player2StatusDidChange += Player2StatusDidChange;
            }
        }

        private void Player2StatusDidChange(Player2StatusSyncModel model, string value)
        {
            UpdateTextMeshProString();
        }

        private void UpdateTextMeshProString()
        {
            _player2Status.text = model.player2Status;
        }

        public void SetPlayerStatus(string player2Status)
        {
            model.player2Status = player2Status;
        }
    }
}
