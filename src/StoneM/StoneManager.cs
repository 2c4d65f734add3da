using Normal.Examples.Cube_Player.Scripts;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StoneM {
    /// <summary>
    /// Tracks the stone left in one rock and shows it on countText. At zero or below it schedules
    /// removal and spawns debris particles chosen by tag.
    /// </summary>
    public class StoneManager : MonoBehaviour {
        public int count;
        public Text countText;
        public GameObject stoneObject;

        Normal.Examples.Cube_Player.Scripts.MonkeyPlayerManager monkeyPlayerManager;

        void Start() {
            monkeyPlayerManager = FindObjectOfType<MonkeyPlayerManager>();

            countText.text = count.ToString();

            // Offset that centres the debris grid on the rock. Example: 0.2 * 5 / 2 = 0.5, so the
            // pivot is (0.5, 0.5, 0.5). Changing cubeSize or cubesInRow after Start does not move
            // it.
            cubesPivotDistance = cubeSize * cubesInRow / 2;
            cubesPivot = new Vector3(cubesPivotDistance, cubesPivotDistance, cubesPivotDistance);
        }

        /// <summary>
        /// The count may go below zero. Every call while it is at or below zero starts another
        /// removal and spawns particles again.
        /// </summary>
        public void DecreaseAvailableStones(int decrease) {
            count -= decrease;
            countText.text = count.ToString();

            // Destroy stone resource source
            if (count <= 0) {
                // The resource is removed 0.1 s later, after the particle spawn below has run.
                StartCoroutine(RemoveResource(0.1f));

                // The tag sets the particle height above the rock: Rock 1, RockMedium 3, RockLarge
                // 4. Any other tag spawns no particles.
                if (tag == "Rock") {
                    stonePos = new Vector3(0, 1, 0);
                    stonePos = transform.position + stonePos;
                    monkeyPlayerManager.SpawnStoneParticles(stonePos, Quaternion.identity);
                } else if (tag == "RockMedium") {
                    stonePos = new Vector3(0, 3, 0);
                    stonePos = transform.position + stonePos;
                    monkeyPlayerManager.SpawnStoneMediumParticles(stonePos, Quaternion.identity);
                } else if (tag == "RockLarge") {
                    stonePos = new Vector3(0, 4, 0);
                    stonePos = transform.position + stonePos;
                    monkeyPlayerManager.SpawnStoneLargeParticles(stonePos, Quaternion.identity);
                }
            }
        }

        /// <summary>
        /// Unity stops this coroutine if the object is disabled or destroyed before the wait ends.
        /// </summary>
        private IEnumerator RemoveResource(float time) // Destroy resource source after specified amount of time
        {
            yield return new WaitForSeconds(time);
            monkeyPlayerManager.DestroyResource(stoneObject);
        }

        public float cubeSize = 0.2f; // The cube size
        public int cubesInRow = 5; // Number of cubes to appear in all directions
        public int explosionForce = 50;
        public int explosionRadius = 4;
        public float explosionUpward = 0.4f;
        public ParticleSystem destroyParticles;
        float cubesPivotDistance;
        Vector3 cubesPivot;
        Vector3 stonePos;


        /// <summary>
        /// Creates a grid of cubes at the position of the object
        /// </summary>
        public void explode() {
            //Make a "cube" out of game objects
            for (int x = 0; x < cubesInRow; x++) {
                // Builds cubesInRow³ pieces, so 5 gives 125 cubes.
                for (int y = 0; y < cubesInRow; y++) {
                    for (int z = 0; z < cubesInRow; z++) {
                        createPiece(x, y, z);
                    }
                }
            }

            // Add explosion force
            Collider[] colliders = Physics.OverlapSphere(transform.position, explosionRadius);
            // Every rigidbody inside the radius is pushed, not only the new pieces.
            foreach (Collider hit in colliders) {
                Rigidbody rb = hit.GetComponent<Rigidbody>();

                if (rb != null)
                    rb.AddExplosionForce(explosionForce, transform.position, explosionRadius, explosionUpward);
            }
        }

        /// <summary>
        /// Creates an individual cube piece at the given coordinates and sets its properties
        /// </summary>
        /// <param name="x">X Coordinate</param>
        /// <param name="y">Y Coordinate</param>
        /// <param name="z">Z Coordinate</param>
        void createPiece(int x, int y, int z) {

            // Create piece
            GameObject piece;
            // CreatePrimitive adds a MeshRenderer and collider, so the GetComponent calls below
            // find components.
            piece = GameObject.CreatePrimitive(PrimitiveType.Cube);

            // Set its position
            piece.transform.position = transform.position + new Vector3(cubeSize * x, cubeSize * y, cubeSize * z) - cubesPivot;

            // Set its scale
            piece.transform.localScale = new Vector3(cubeSize, cubeSize, cubeSize);

            // Add rigidbody
            piece.AddComponent<Rigidbody>();
            // Mass scales with piece size: 0.2 gives 0.4.
            piece.GetComponent<Rigidbody>().mass = cubeSize * 2;

            // Set color
            Color color = new Color(0.295696f, 0.295696f, 0.295696f);
            // Reading .material gives each piece its own material instance.
            piece.GetComponent<MeshRenderer>().material.SetColor("_Color", color);

            // Set up destroy cube piece overtime
            Destroy(piece, Random.Range(0.5f, 5f));
        }

        /// <summary>
        /// The stone cursor is set only when the pointer is not over UI.
        /// </summary>
        private void OnMouseEnter() {
            if (!EventSystem.current.IsPointerOverGameObject())
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.STONE);
        }
        private void OnMouseOver() {
            // Once the rock is depleted, hovering resets the cursor every frame.
            if (count <= 0) {
                CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
            }
        }
        private void OnMouseExit() {
            CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
        }
    }
}
