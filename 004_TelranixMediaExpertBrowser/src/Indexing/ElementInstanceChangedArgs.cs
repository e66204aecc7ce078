/*
 * Value type pairing a change action with the affected ElementInstance; both fields are public and
 * mutable, and each copy of the struct is independent.
 */
namespace Telranix.MediaExpert.Browser.Indexing {
    public struct ElementInstanceChangedArgs {
        public ElementInstanceChangedAction Action;
        public ElementInstance ElementInstance;

        public ElementInstanceChangedArgs(ElementInstanceChangedAction action, ElementInstance elementInstance) {
            Action = action;
            ElementInstance = elementInstance;
        }
    }
}
