/*
 * Carries one chunk read from the socket, with its decoded text, buffer and cancellation source.
 */
using System.Net.Sockets;
using System.Threading;

namespace MIVOVEX.SokCall.PriScoket
{
    public class StreamTask
    {
        public string ProketId { get; set; }

        public string datastr { get; set; }

        /// <summary>
        /// A read takes at most this many bytes, so a 3000-byte message arrives in at least three
        /// chunks.
        /// </summary>
        public byte[] buffer { get; set; } = new byte[1024];

        public CancellationTokenSource cts { get; set; }

        public CancellationToken CancellationToken { get; set; }
    }
}
