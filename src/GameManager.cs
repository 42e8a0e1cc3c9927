using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Holds no state or behaviour; game logic sits in MemoryManagerBehavior.
/// </summary>
public class GameManager : MonoBehaviour
{
    

    

    // Start is called before the first frame update
    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {
        
    }

   
}
