using UnityEngine;

/// <summary>
/// Holds no logic; it does nothing while attached to a scene.
/// </summary>
public class MultiplayerLevelController : MonoBehaviour
{


    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
