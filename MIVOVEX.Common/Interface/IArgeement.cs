/*
 * Contract for anything exposing a settable isAgree flag.
 */
namespace MIVOVEX.Common.Interface
{
    public interface IArgeement
    {
        bool isAgree { get; set; }
    }
}
