using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Organizing;
using Telranix.MediaExpert.Viewer;

namespace BRAVATRO.Shell.Browser
{
    /// <summary>
    /// The viewer's photo service on a launch from the browser, whose photos are media of the view (found by id):
    /// Edit opens the photo in the editor (EditProjectItemCommand), a rating and a rotation go to the media as the
    /// browser's RateCommand and rotate commands send them.
    /// </summary>
    public class BrowserPhotoService : PhotoService
    {
        private readonly MediaView _mediaView;

        public BrowserPhotoService(MediaView mediaView) { _mediaView = mediaView; }

        private ElementInstance Find(CachedPhoto photo) { return _mediaView.FirstOrDefault(i => i.Id == photo.Id); }

        protected override void OnEdit(CachedPhoto photo)
        {
            var instance = Find(photo);
            if (instance == null) { return; }
            // The command edits the tray item of the media; a selected media is in the tray.
            instance.IsSelected = true;
            ((ICommand)Application.Current.FindResource("EditProjectItemCommand")).Execute(instance);
        }

        protected override void OnSetRate(CachedPhoto photo, int iRating)
        {
            var instance = Find(photo);
            if (instance == null || instance.Rating == iRating) { return; }
            var writeback = instance.CreateWriteback();
            writeback.Rating = iRating;
            writeback.Complete();
        }

        protected override void OnRotate(CachedPhoto photo, double angle)
        {
            var instance = Find(photo);
            if (instance != null && instance.CanRotate) { instance.Rotate((int)angle); }
        }
    }
}
