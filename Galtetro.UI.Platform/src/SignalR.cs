using System.Threading.Tasks;

namespace Galtetro.UI.Platform
{
    // Stand-in: the SignalR hub that shows other users where each one works is not rebuilt here.
    // Nothing is sent.
    /// <summary>
    /// The connection to the live-collaboration hub.
    /// </summary>
    public static class SignalR
    {
        public static class SignalRClient
        {
            /// <summary>
            /// Tells the others which cell the user is on; offline, nobody hears it.
            /// </summary>
            public static Task UpLoadTableCellId(string userId, string cellId)
            {
                return Task.CompletedTask;
            }
        }
    }
}
