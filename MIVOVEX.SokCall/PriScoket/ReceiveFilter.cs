/*
 * Splits the incoming byte stream at a fixed terminator string. Each package becomes a
 * StringPackageInfo whose Key is the text before the terminator, with every CRLF removed.
 */
using SuperSocket.ProtoBase;
using System;
using System.Text;


namespace MIVOVEX.SokCall.PriScoket
{
    public class ReceiveFilter : TerminatorReceiveFilter<StringPackageInfo>
    {
        #region  Private


        private const string  EOT = "#12455DDD5B664D1D82E4D411C0E8FF65#";
        #endregion
        public ReceiveFilter()
                                : base(Encoding.Default.GetBytes(EOT))
        {

        }
        #region  Overrider
        public override StringPackageInfo ResolvePackage(IBufferStream bufferStream)
        {
            var fullString = bufferStream.ReadString((int)bufferStream.Length- EOT.Length, Encoding.Default).Replace("\r\n","");
            return new StringPackageInfo(fullString, "", new string[0]);
        }
        #endregion
    }
}
