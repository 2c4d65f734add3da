/*
 * Tracks damage to the blue, yellow, green and red cages and tears a cage down when its health
 * runs out. Any trigger contact spawns an explosion, and the tag of the banana that hit the cage
 * sets the damage: normal 1, silver 5, red 10. Each hit lowers only the counter that matches this
 * object's tag. Every check then looks at all four counters and, for each one at or below zero,
 * removes the tagged cage through MonkeyPlayerManager and the matching fake king through
 * MonkeyKingPlayerManager. Both managers are looked up in Start.
 */
using UnityEngine;
using Normal.Examples.Cube_Player.Scripts;

public class CageManager : MonoBehaviour
{

    public MonkeyKingPlayerManager monkeyKingPlayerManager;
    public MonkeyPlayerManager monkeyPlayerManager;
    public int health;
    int healthBlue;
    int healthYellow;
    int healthGreen;
    int healthRed;


    // Start is called before the first frame update
    void Start()
    {
        monkeyKingPlayerManager = FindObjectOfType<MonkeyKingPlayerManager>();
        monkeyPlayerManager = FindObjectOfType<MonkeyPlayerManager>();
    }

    /// <summary>
    /// Awake runs before Start, so all four counters begin at the inspector value of health. Each
    /// instance keeps its own copies and uses only the one for its tag.
    /// </summary>
    void Awake()
    {
        healthBlue = health;
        healthYellow = health;
        healthGreen = health;
        healthRed = health;
    }


    //Decrease health function
    public void DecreaseHealth(int decrease)
    {
        GameObject cageBlue = GameObject.FindGameObjectWithTag("BlueCage");
        GameObject cageYellow = GameObject.FindGameObjectWithTag("YellowCage");
        GameObject cageGreen = GameObject.FindGameObjectWithTag("GreenCage");
        GameObject cageRed = GameObject.FindGameObjectWithTag("RedCage");

        // A tag other than the four cage tags changes no counter, but the threshold checks below
        // still run.
        if (this.tag == "BlueCage")
        {
            healthBlue -= decrease;
        }
        else if (this.tag == "YellowCage")
        {
            healthYellow -= decrease;
        }
        else if (this.tag == "GreenCage")
        {
            healthGreen -= decrease;
        }
        else if (this.tag == "RedCage")
        {
            healthRed -= decrease;
        }


        // All four counters are checked on every call, not just the one lowered above. With health
        // 20, four silver hits take healthBlue from 20 to 0, and this branch then destroys the
        // blue cage and the blue fake king.
        if (healthBlue <= 0)
        {
            monkeyPlayerManager.DestroyResource(cageBlue);
            monkeyKingPlayerManager.DestroyFakeKing("blue");
        }
        


        if (healthYellow <= 0)
        {
            monkeyPlayerManager.DestroyResource(cageYellow);
            monkeyKingPlayerManager.DestroyFakeKing("yellow");
        }


        if (healthGreen <= 0)
        {
            monkeyPlayerManager.DestroyResource(cageGreen);
            monkeyKingPlayerManager.DestroyFakeKing("green");
        }


        if (healthRed <= 0)
        {
            monkeyPlayerManager.DestroyResource(cageRed);
            monkeyKingPlayerManager.DestroyFakeKing("red");
        }
    }

    //function that deals with the collision of bananas with the cage
    private void OnTriggerEnter(Collider other)
    {

        //spawn explosion 
        monkeyPlayerManager.SpawnExplosion(gameObject.transform.position, gameObject.transform.rotation);

        //manage health behavior
        if (other.gameObject.CompareTag("BananaNormal"))
        {
            DecreaseHealth(1);
        }

        else if (other.gameObject.CompareTag("BananaSilver"))
        {
            // The explosion has already been spawned, so any other tag still shows one but does no
            // damage.
            DecreaseHealth(5);
        }

        else if (other.gameObject.CompareTag("BananaRed"))
        {
            DecreaseHealth(10);
        }
    }


    //hover behavior
    void OnMouseEnter()
    {
        // The attack cursor appears only when the pointer is not over UI.
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            CursorManager.Instance.SetCursorType(CursorManager.CursorType.ATTACK);
        }

    }

    void OnMouseOver()
    {
        if (gameObject == null)
        {
            CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
        }
    }

    void OnMouseExit()
    {
        CursorManager.Instance.SetCursorType(CursorManager.CursorType.CURSOR);
    }
}
