/*
 * Turns on the standalone input module only when not running on a mobile platform.
 */
using UnityEngine;

public class StandaloneMode : MonoBehaviour {

    void Awake () {
        if (!Application.isMobilePlatform)
        {
            GetComponent<UnityEngine.EventSystems.StandaloneInputModule>().enabled = true;
        }
    }
}
