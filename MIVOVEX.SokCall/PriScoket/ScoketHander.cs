/*
 * Lazily creates one shared SupSkt; later calls return it and ignore their host, port and callback
 * arguments.
 */
using System;
using System.Net.Sockets;

namespace MIVOVEX.SokCall.PriScoket
{
    public class ScoketHander
    {
        private static ISupSkt handler;

        public static ISupSkt SSSTCPHandler(string host, int port, Action<SokEnumn> act)
        {
            if (handler == null)
            {
                handler = new SupSkt(host, port, act);
            }
            return handler;
        }

        
    }
}
