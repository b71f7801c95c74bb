/*
 * When spawned on the client side, clears every open loading operation so the loading screen fades
 * out; the server-side spawn leaves it alone.
 */
using UnityEngine.Scripting;
using PurrNet;

[Preserve]
public class LoadingScreenFinishEvent : NetworkIdentity
{
    protected override void OnSpawned(bool asServer)
    {
        if (!asServer)
        {
            LoadingScreen.StopAllLoading();
        }
    }
    [Preserve]
    public void __LoadingScreenFinishEvent_CodeGen_Initialize()
    {
    }

    public override void OnReceivedRpc(int id, RPCPacket packet, RPCInfo info, bool asServer)
    {
        base.OnReceivedRpc(id, packet, info, asServer);
    }
}
