using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Its active state is toggled from playerController by sensor and win-stage triggers.
/// </summary>
public class gameManager : MonoBehaviour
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
