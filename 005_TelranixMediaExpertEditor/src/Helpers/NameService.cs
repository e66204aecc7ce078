/*
 * Delays the renaming of named objects until a per-thread scope ends. Creating an instance opens
 * the scope on the current thread, and Dispose gives each collected object a newly generated name
 * and then closes the scope. Outside a scope, AddNamedObject names the object at once. Because the
 * sets are thread-static, each thread has its own scope, with at most one open at a time.
 */
namespace Telranix.MediaExpert.Editor.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// A per-thread scope that collects named objects while cloning and gives them new names when disposed.
    /// </summary>
    public sealed class NameService :
        System.IDisposable
    {
        #region Fields

        /// <summary>
        /// Each thread sees its own set, which stays null until a scope opens on that thread.
        /// </summary>
        [ThreadStatic]
        private static HashSet<FrameworkElement> _frameworkElements;

        [ThreadStatic]
        private static HashSet<INamedObject> _namedObjects;

        /// <summary>
        /// The creating thread is stored so that Dispose can refuse to run on another thread, which
        /// would see different thread-static sets.
        /// </summary>
        private Thread _thread;

        #endregion Fields

        #region Constructor

        public NameService()
        {
            _thread = Thread.CurrentThread;

            // A non-null set means a scope is already open on this thread, so a nested scope is
            // rejected.
            if (_namedObjects != null)
            {
                throw new System.InvalidOperationException("There is already a CloneScope active.");
            }

            _namedObjects = new HashSet<INamedObject>();
            _frameworkElements = new HashSet<FrameworkElement>();
        }

        #endregion Constructor

        #region Persistent, static state

        #region Public Methods

        public static void AddNamedObject(INamedObject obj)
        {
            if (_namedObjects != null)
            {
                _namedObjects.Add(obj);
            }
            else
            {
                obj.Name = DocumentHelper.GenerateName();
            }
        }

        public static void AddNamedObject(FrameworkElement element)
        {
        }

        public void Dispose()
        {
            // A null thread means this instance is already disposed, so a second Dispose does
            // nothing.
            if (_thread == null)
            {
                return;
            }

            if (_thread != Thread.CurrentThread)
            {
                throw new System.InvalidOperationException("Dispose should be called in the same thread as the constructor.");
            }

            if (_namedObjects != null)
            {
                foreach (INamedObject item in _namedObjects)
                {
                    item.Name = DocumentHelper.GenerateName();
                }

                // Setting the set to null closes the scope, so IsCloning turns false and a new
                // NameService can be created on this thread.
                _namedObjects = null;
            }

            if (_frameworkElements != null)
            {
                foreach (FrameworkElement element in _frameworkElements)
                {
                    element.Name = DocumentHelper.GenerateName();
                }

                _frameworkElements = null;
            }

            _thread = null;
        }

        #endregion
        #endregion Persistent, static state

        #region Properties

        public static bool IsCloning
        {
            get
            {
                return _namedObjects != null;
            }
        }

        #endregion Properties
    }
}
