/*
 * Holds the command word that begins the registration line SockClient sends.
 */
namespace MIVOVEX.SokCall.PriScoket
{
    public class MsgCommand
    {
        public static readonly string Regester = "regester";
    }
}
