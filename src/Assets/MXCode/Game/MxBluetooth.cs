/*
 * Ends the network connection when asked to stop the server.
 */
using UnityEngine;

public class MxBluetooth : MonoBehaviour
{
    public void StopServer()
    {
        Network.Disconnect();
    }
}
