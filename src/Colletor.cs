using UnityEngine;

public class Colletor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
    
    void OnTriggerExit(Collider col) {
        // Moves a tree the ball has passed 120 units ahead so the scenery repeats without new
        // objects being spawned.
        if (col.CompareTag(GAMETAG.Tree.ToString())){
			//movendo tree pra frnte
			col.gameObject.transform.position += Vector3.forward * 120;
		}
    }
}
