/*
 * Takes a display snapshot of a Source: its drive type, whether its media source is present, and a
 * thumbnail brush built by the source. The nested MediaSourceWrapper raises PropertyChanged for
 * IsPresent whenever that value really changes, so bindings can follow it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Telranix.MediaExpert.Browser.Indexing;

namespace Telranix.MediaExpert.Browser
{
    public sealed class SourceWrapper : INotifyPropertyChanged
    {
        #region Public events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region ctor

        public SourceWrapper(Source source)
        {
            DriveType = source.DriveType;
            var mediaSource = source.MediaSource;
            // A missing media source counts as not present.
            MediaSource = new MediaSourceWrapper
            {
                IsPresent = (mediaSource != null && mediaSource.IsPresent)
            };
            // Runs last, so the wrapper passed to GenerateThumbnail already has DriveType and
            // MediaSource set, while Thumbnail is still null.
            Thumbnail = source.GenerateThumbnail(this);
        }

        #endregion
        #region Public properties

        public int DriveType { get; set; }

        public MediaSourceWrapper MediaSource { get; private set; }

        public System.Windows.Media.BitmapCacheBrush Thumbnail { get; private set; }

        #endregion
        #region MediaSourceWrapper class

        public sealed class MediaSourceWrapper : INotifyPropertyChanged
        {
            #region Fields

            private bool _isPrevent;

            #endregion
            #region Public events

            public event PropertyChangedEventHandler PropertyChanged;

            #endregion
            #region Public properties

            public bool IsPresent
            {
                get
                {
                    return _isPrevent;
                }
                set
                {
                    // Assigning the same value returns early and raises no event.
                    if (_isPrevent == value) return;
                    _isPrevent = value;

                    // Copying the delegate to a local before the null check means a handler
                    // removed between the check and the call cannot cause a null invocation.
                    var handler = PropertyChanged;
                    if (handler != null)
                        handler.Invoke(this, new PropertyChangedEventArgs("IsPresent"));
                }
            }

            #endregion
        }

        #endregion
        
    }
}
