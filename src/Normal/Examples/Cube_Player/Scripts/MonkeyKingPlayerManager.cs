/*
 * Turns a team colour string into the matching fake king object, found by tag, and hands it to the
 * MonkeyPlayerManager method that creates the real king for that colour.
 */
using UnityEngine;
using static Units.UnitStatTypes;
using Units;
using Normal.Realtime;


namespace Normal.Examples.Cube_Player.Scripts
{
    public class MonkeyKingPlayerManager : MonoBehaviour
    {
        public MonkeyPlayerManager monkeyPlayerManager;
        public Base baseStats;
        private void Awake()
        {
            monkeyPlayerManager = FindObjectOfType<MonkeyPlayerManager>();
        }

        /// <summary>
        /// All four tags are looked up on every call, even though only one is used. An unmatched
        /// colour string creates nothing. FindGameObjectWithTag returns null when no object has the
        /// tag.
        /// </summary>
        public void DestroyFakeKing(string kingTeamColor)
        {
            GameObject fakeBlueKing = GameObject.FindGameObjectWithTag("FakeBlueKing");
            GameObject fakeYellowKing = GameObject.FindGameObjectWithTag("FakeYellowKing");
            GameObject fakeGreenKing = GameObject.FindGameObjectWithTag("FakeGreenKing");
            GameObject fakeRedKing = GameObject.FindGameObjectWithTag("FakeRedKing");

            if (kingTeamColor == "blue")
                monkeyPlayerManager.CreateRealBlueMonkeyKing(fakeBlueKing);
            else if(kingTeamColor == "yellow")
                monkeyPlayerManager.CreateRealYellowMonkeyKing(fakeYellowKing);
            else if(kingTeamColor == "green")
                monkeyPlayerManager.CreateRealGreenMonkeyKing(fakeGreenKing);
            else if(kingTeamColor == "red")
                monkeyPlayerManager.CreateRealRedMonkeyKing(fakeRedKing);
        }
    }
}
