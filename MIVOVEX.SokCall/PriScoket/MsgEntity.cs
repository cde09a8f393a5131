/*
 * A serializable message with a type, text and result flag.
 */
using System;

namespace MIVOVEX.SokCall.PriScoket
{
    [Serializable]
    public class MsgEntity
    {
        public MsgType msgtype { get; set; }

        public string msg { get; set; }

        public bool result { get; set; }

    }
}
