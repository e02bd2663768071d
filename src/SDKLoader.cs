/*
 * Sets the analytics SDK user ID to the device's unique ID on Awake.
 */
using UnityEngine;

public class SDKLoader : MonoBehaviour
{
    void Awake()
    {                
        TapjoyUnity.Tapjoy.SetUserID(GameController.GetUniqueID());
    }
}
