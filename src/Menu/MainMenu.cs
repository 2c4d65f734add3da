/*
 * Handles the menu buttons. ReadRoomName reads the room name typed into the InputFieldRoomName
 * field and logs the state of a fresh Room. PlayGame stores that name under the "Room" preference
 * and loads the next scene in build order, and QuitGame exits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

using Normal.Realtime.Serialization;
using Normal.Realtime;

namespace Menu {
    public class MainMenu : MonoBehaviour {

        public string enteredRoomName;

        Room room;

        private void Awake() {
            DontDestroyOnLoad(gameObject);
        }

        public void PlayGame() {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
            // ReadRoomName must run first to fill enteredRoomName; LoadScene only finishes on the
            // next frame, so the preference is set before the new scene starts.
            PlayerPrefs.SetString("Room", enteredRoomName);
        }

        public void QuitGame() {
            Debug.Log("QUIT");
            Application.Quit();
        }

        public void ReadRoomName() {
            Debug.Log("Room name to read");
            GameObject gameObject = GameObject.Find("InputFieldRoomName");
            enteredRoomName = gameObject.GetComponent<TMP_InputField>().text;

            Debug.Log(enteredRoomName);

            room = new Room();

            Debug.Log("Connecting? " + room.connecting);
            Debug.Log("Connected? " + room.connected);
            Debug.Log("Connection state? " + room.connectionState);
            Debug.Log("Disconnected? " + room.disconnected);
            Debug.Log("ClientId?" + room.clientID);
        }
    }
}
