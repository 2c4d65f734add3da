/*
 * Keeps networked monkey counts for up to four clients in a CounterModel that Normal.Realtime
 * syncs. Callers reach the component through the static instance and pass a client index from 0 to
 * 3 to raise, lower or read that client's count. Writes with any other index are ignored, and
 * reads return zero.
 */
using UnityEngine;
using Normal.Realtime;

public class CounterComponent : RealtimeComponent<CounterModel>
{
    int monkeyCountClient0, monkeyCountClient1, monkeyCountClient2, monkeyCountClient3; 

    /// <summary>
    /// Set in Awake, so it holds whichever instance woke up last.
    /// </summary>
    public static CounterComponent instance;

    void Awake()
    {
        instance = this;
    }




    // Update is called once per frame
    void Update()
    {
    }


    public void DecreaseMonkeyCountClient(int ID)
    {
        // Each call lowers the count by exactly one, and nothing stops it from going below zero.
        if (ID == 0)
            model.monkeyCountClient0 -= 1;
        else if (ID == 1)
            model.monkeyCountClient1 -= 1;
        else if (ID == 2)
            model.monkeyCountClient2 -= 1;
        else if (ID == 3)
            model.monkeyCountClient3 -= 1;
    }

    public void IncreaseMonkeyCountClient(int increase, int ID)
    {
        if (ID == 0)
            model.monkeyCountClient0 += increase;
        else if (ID == 1)
            model.monkeyCountClient1 += increase;
        else if (ID == 2)
            model.monkeyCountClient2 += increase;
        else if (ID == 3)
            model.monkeyCountClient3 += increase;

    }


    public int GetMonkeyCountClient(int ID)
    {
        int count;
        switch (ID)
        {
            case 0:
                count = model.monkeyCountClient0;
                break;
            case 1:
                count = model.monkeyCountClient1;
                break;
            case 2:
                count = model.monkeyCountClient2;
                break;
            case 3:
                count = model.monkeyCountClient3;
                break;
            // An out-of-range index is logged and treated as a count of zero rather than throwing.
            default:
                Debug.Log("ERROR IN GETTING MONKEYCOUNT, FALSE CLIENT ID");
                count = 0;
                break;
        }

        return count;

    }


}
