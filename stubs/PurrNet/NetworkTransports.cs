// Stand-in for PurrNet's transports and authentication: LocalTransport (a solo session), UDPTransport (a network lobby others join;
// here an in-process connection, as LocalTransport's), a SteamTransport that never connects, payload checks.
using System.Threading.Tasks;
using PurrNet.Transports;
using UnityEngine;

namespace PurrNet.Transports
{
    /// <summary>
    /// Only ReliableOrdered exists here, while PurrNet also defines unreliable and unordered
    /// channels.
    /// </summary>
    public enum Channel { ReliableOrdered }
    public enum ConnectionState { Connecting, Connected, Disconnected }
    public readonly record struct Connection(int connectionId);
    public abstract class GenericTransport : MonoBehaviour { }
    public class LocalTransport : GenericTransport { }
    public class UDPTransport : GenericTransport { }
}

namespace PurrNet.Steam
{
    // There is no Steam client here: a manager on this transport never starts a server nor connects.
    public class SteamTransport : GenericTransport
    {
        public string address { get; set; }
    }
}

namespace PurrNet.Authentication
{
    public class AuthenticationRequest<T> { public T payload; }
    public class AuthenticationResponse { public bool success; }

    // On the NetworkManager's GameObject: the client's payload goes to the server, which accepts or refuses the connection.
    public abstract class AuthenticationBehaviour : MonoBehaviour
    {
        internal abstract Task<object> Payload();
        internal abstract Task<bool> Check(Connection conn, object payload);
        internal abstract void Drop(Connection conn);
    }

    public abstract class AuthenticationBehaviour<T> : AuthenticationBehaviour
    {
        protected abstract Task<AuthenticationRequest<T>> GetClientPayload();
        protected abstract Task<AuthenticationResponse> ValidateClientPayload(Connection conn, T payload);
        protected virtual void UnAuthenticateClient(Connection conn) { }
        internal override async Task<object> Payload() => (await GetClientPayload()).payload;
        internal override async Task<bool> Check(Connection conn, object p) => (await ValidateClientPayload(conn, p is T t ? t : default)).success;
        internal override void Drop(Connection conn) => UnAuthenticateClient(conn);
    }
}
