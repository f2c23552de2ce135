/*
 * Launches the terms dialog and raises OnUserAcceptedTheTerms for its subscribers.
 */
using System;

namespace Lornetec.CompareTool.TermsAndConditions
{
    public interface ITermsAndConditionsDialogService
    {
        void Launch();

        event EventHandler OnUserAcceptedTheTerms;
    }
}
