/*
 * Carries the outcome of saving an ElementInstance to event handlers: whether it was cancelled,
 * the instance and an error message, all fixed at construction.
 */
using System;

namespace Telranix.MediaExpert.Browser.Indexing
{
    public class SaveCompletedEventArgs : EventArgs
    {
        public SaveCompletedEventArgs(bool isCancelled, ElementInstance elementInstance, String errorMessage)
        {
            IsCancelled = isCancelled;
            ElementInstance = elementInstance;
            ErrorMessage = errorMessage;
        }

        public ElementInstance ElementInstance { get; private set; }
        public String ErrorMessage { get; private set; }
        public bool IsCancelled { get; private set; }
    }
}
