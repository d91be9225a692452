// Stand-in for the platform SDK plugin (the scene's "AndroidSDKManager" object): with no SDK on this machine it takes the
// game's messages and answers none of them: no sign-in, no purchase (unpaid), no device data.
using UnityEngine;

namespace Launcher
{
    public class SDKManager : MonoBehaviour
    {
        public SDKHandler Handler;

        public void SendMsg(string msg, object[] args)
        {
            Debug.Log("SDK stand-in takes " + msg + (args != null && args.Length > 0 ? " " + string.Join(" ", args) : ""));
        }
    }
}
