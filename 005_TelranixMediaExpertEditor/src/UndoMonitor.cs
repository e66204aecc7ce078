using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using Telranix.MediaExpert.Editor.PropertySystem;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// A monitor class that keeps track of changes in the property system, and record the changes in the undo stack.
    /// </summary>
    internal sealed class UndoMonitor : System.Windows.Threading.DispatcherObject
    {
        private readonly Dictionary<DependencyProperty, bool> _isAcceptedPropertyDic;
        private bool _isDispatched;
        private DependencyProperty _property;
        private bool _shouldCheckPropertyChange;
        private readonly UndoService _undoService;
        private UndoTransaction _undoTransaction;

        /// <summary>
        /// Occurs when the monitor requests an experiential system to identify custom property's undoing data.
        /// </summary>
        public event ResolveUndoablePropertyEventHandler ResolveProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoMonitor"/> class.
        /// </summary>
        /// <param name="undoService">The <see cref="UndoService">UndoService</see> to monitor.</param>
        internal UndoMonitor(UndoService undoService)
        {
            _isAcceptedPropertyDic = new Dictionary<DependencyProperty, bool>();
            _shouldCheckPropertyChange = true;
            _undoService = undoService;
            // The monitor commits its own open transaction whenever anyone starts a new one, so
            // its changes are not nested inside that new transaction.
            undoService.CreatingUndo += HandleCreatingUndo;
        }

        /// <summary>
        /// Dispatches a call to <see cref="Telranix.MediaExpert.Editor.UndoAwareUpdater.UpdateAll()">UndoAwareUpdater.UpdateAll</see>.
        /// </summary>
        private void DispatchUpdateUndoAware()
        {
            // If there is already a BeginInvoke, then skip.
            if (_isDispatched)
            {
                return;
            }

            // Runs after the current burst of changes; it re-enables the cascade check so the next
            // user change can start a new entry.
            Action a = delegate()
            {
                _isDispatched = false;
                if (_undoTransaction != null && !_undoTransaction.IsDisposed)
                {
                    // May throw if the undo transaction is disposed.
                    UndoAwareUpdater.Current.UpdateAll();
                }
                _shouldCheckPropertyChange = true;
            };
            // Input priority is lower than DataBind, so binding updates triggered by the change
            // are processed before this callback runs.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, a);
            _isDispatched = true;
        }

        /// <summary>
        /// Gets the current undo transaction or creates a new one if not exists.
        /// </summary>
        /// <param name="displayName">The display name to set when a new transaction should be created.</param>
        /// <returns>The return undo transaction.</returns>
        private UndoTransaction EnsureTransaction(string displayName)
        {
            UndoTransaction currentUndo = _undoService.CurrentUndo;
            if (currentUndo == null)
            {
                // Remembered only when the monitor creates the transaction itself. A transaction
                // opened by other code is used but not tracked here.
                currentUndo = _undoTransaction = _undoService.CreateUndo();
                // Transactions the monitor opens are committed rather than cancelled when
                // disposed.
                currentUndo.DisposeAction = UndoTransactionDisposeAction.Commit;
                currentUndo.DisplayName = displayName;
            }

            return currentUndo;
        }

        private bool IsAcceptedProperty(DependencyProperty p)
        {
            bool isAccepted;
            if (_isAcceptedPropertyDic.TryGetValue(p, out isAccepted))
            {
                return isAccepted;
            }

            // The result for each property is cached, because the reflection lookup below runs
            // only once per property.
            isAccepted = !p.ReadOnly &&
                         p != Selector.IsSelectedProperty && 
                         p != Document.IsDirtyProperty && 
                         p != Adorner.AdornersProperty &&
                         p != BindableObject.CurrentProperty &&
                         p != ElementBase.GeometryProperty &&
                         // ignore dependency properties declared in
                         // System.Windows.Markup.XmlAttributeProperties class such as
                         // XmlAttributeProperties.Language, XmlAttributeProperties.XmlLang, ...
                         p.OwnerType != typeof(XmlAttributeProperties) &&
                         // ignore dependency property declared in System.Windows.Interactivity.Interaction class:
                         // Interaction.Behaviors, ...
                         p.OwnerType != typeof(System.Windows.Interactivity.Interaction);

            // Declarative properties skip the field check. Other properties count only if the
            // owner exposes a public static field named Name plus "Property", so attached
            // properties registered under a different name are filtered out.
            if (isAccepted && !PropertyEntry.IsDeclarativeProperty(p))
            {
                // ignore properties whose owner type does not expose a public static
                // DependencyProperty field named after the property
                FieldInfo fi = p.OwnerType.GetField(p.Name + "Property", BindingFlags.Static | BindingFlags.Public);
                isAccepted = (fi != null && fi.FieldType == typeof(DependencyProperty));
            }
            _isAcceptedPropertyDic[p] = isAccepted;
            return isAccepted;
        }

        /// <summary>
        /// Handles the CollectionChanged event of a DocumentItem.
        /// </summary>
        /// <param name="source">The originator of the event.</param>
        /// <param name="e">The <see cref="Telranix.MediaExpert.Editor.DocumentCollectionChangedEventArgs">DocumentCollectionChangedEventArgs</see> 
        /// instance containing the event data.</param>
        internal void HandleCollectionChanged(DocumentItem source, DocumentCollectionChangedEventArgs e)
        {
            // Changes caused by undo or redo themselves must not be recorded again.
            if (UndoService.IsUndoing || UndoService.IsRedoing || UndoAwareUpdater.Current.IsInitializing)
            {
                return;
            }

            DispatchUpdateUndoAware();

            UndoTransaction currentUndo = EnsureTransaction("DocumentChange");

            var collectionChangedUndoUnit = new CollectionChangedUndoUnit(e.OldValue, e.NewValue);
            currentUndo.Add(collectionChangedUndoUnit);
        }

        private void HandleCreatingUndo(object sender, EventArgs e)
        {
            if (_undoTransaction != null && !_undoTransaction.IsDisposed)
            {
                _undoTransaction.Commit();
            }
            // Forgetting the last property means the next resolvable change always opens a fresh
            // entry.
            _property = null;
            _undoTransaction = null;
        }

        /// <summary>
        /// Handles the PropertyChanged event of a DocumentItem.
        /// </summary>
        /// <param name="source">The originator of the event.</param>
        /// <param name="e">The <see cref="Telranix.MediaExpert.Editor.DocumentPropertyChangedEventArgs">DocumentPropertyChangedEventArgs</see> 
        /// instance containing the event data.</param>
        internal void HandlePropertyChanged(DocumentItem source, DocumentPropertyChangedEventArgs e)
        {
            if (UndoService.IsUndoing || UndoService.IsRedoing || !IsAcceptedProperty(e.Property) ||
                    UndoAwareUpdater.Current.IsInitializing)
            {
                return;
            }

            // When a PropertyChanged event handler triggers another PropertyChanged event
            // only the undo entry created by the parent event should be preserved (UndoService
            // property changes are cascaded).
            bool shouldCheckPropertyChange = _shouldCheckPropertyChange;
            DispatchUpdateUndoAware();
            _shouldCheckPropertyChange = false;

            // When a different resolvable property starts changing, the running transaction is
            // committed so that each property gets its own undo entry instead of being merged
            // into the same transaction.

            string displayName = "DocumentChange";
            DependencyProperty property = e.Property;
            bool dispose = false;
            // A new resolvable property commits the open transaction. Repeated changes to the same
            // property keep merging into one entry, for example consecutive keystrokes in one
            // field.
            if (shouldCheckPropertyChange && _property != property && TryResolveProperty(source, property, out displayName))
            {
                if (_undoTransaction != null && !_undoTransaction.IsDisposed)
                {
                    _undoTransaction.Commit();
                }
                dispose = true;
            }

            // If the commit above ran, HandleCreatingUndo has already cleared _property, so the
            // property must be stored after this call.
            UndoTransaction currentUndo = EnsureTransaction(displayName);

            if (dispose)
            {
                _property = property;
            }
            // The unit targets e.OriginalSource, not source, so undo writes the value back onto
            // the object that actually changed.
            currentUndo.Add(new PropertyChangedUndoUnit(e.OriginalSource, property, e.OldValue, e.NewValue));           
        }

        /// <summary>
        /// Looks for the PropertyEntry instance that represents the given DependencyProperty. Returns a human-readable display name on a match.
        /// </summary>
        /// <param name="o">The DependencyObject instance that owns the property.</param>
        /// <param name="property">The DependencyProperty which might be one of element's property entry.</param>
        /// <param name="displayName">When not found, default display name "DocumentChange" will be returned. 
        /// Otherwise returns a human-readable display name.</param>
        /// <returns>True if a matching displayName is found; otherwise false.</returns>
        private bool TryResolveProperty(DependencyObject o, DependencyProperty property, out string displayName)
        {
            // Known property entries win; the event is consulted only when no entry matches.
            PropertyEntry entry = PropertyEntry.FromProperty(property, false, null, null, null);
            if (entry != null)
            {
                displayName = entry.DisplayName;
                return true;
            }

            displayName = "DocumentChange";

            ResolveUndoablePropertyEventHandler handler = ResolveProperty;
            if (handler != null)
            {
                var args = new ResolveUndoablePropertyEventArgs(o, property) { DisplayName = displayName };
                handler(this, args);
                // An empty name from a handler is ignored and the default is kept.
                if (!string.IsNullOrEmpty(args.DisplayName))
                {
                    displayName = args.DisplayName;
                }

                return args.IsResolved;
            }

            return false;
        }
    }
}
