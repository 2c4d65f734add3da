using UnityEngine;
using UnityEngine.AI;

public class NavMeshInstantiator : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        //we set here the position of each instantiated unit by sampling the nearest point on the nav mesh
        NavMeshHit hit;
        if (NavMesh.SamplePosition(this.gameObject.transform.position, out hit, 500, NavMesh.AllAreas))
        {
            this.gameObject.transform.position = hit.position;
        }
        else
        {
            Debug.LogError("Could not find position on NavMesh!");
        }
    }
}
