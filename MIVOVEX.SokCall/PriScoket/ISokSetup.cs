/*
 * Declares a start method that reports link state through a SokEnumn callback.
 */
using System;

namespace MIVOVEX.SokCall.PriScoket
{
    public interface ISokSetup
    {
        void RunAsync(Action<SokEnumn> act);
    }
}
