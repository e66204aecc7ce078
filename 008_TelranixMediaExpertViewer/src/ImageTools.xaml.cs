/*
 * Keeps one shared ImageTools view inside a popup. The first Open creates the instance and its
 * popup. Later calls reuse them, only re-centering the popup on the new target and storing the
 * photo. Quit detaches the Closed handler and drops the instance, so the next Open builds a fresh
 * view and popup.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telranix.MediaExpert.Viewer
{
    public partial class ImageTools
    {
        private static ImageTools _instance;
        private Popup _popup;
        private Photo _photo;

        private ImageTools() 
        {
            InitializeComponent();
        }

        public static void Quit()
        {
            if (_instance == null)
                return;
            _instance.OnQuit();
            _instance = null;
        }

        private void OnQuit()
        {
            if (_popup == null)
                return;
            _popup.Closed -= OnPopupClosed;
        }

        public static void Open(UIElement target, Photo photo)
        {
            if (_instance == null)
            {
                _instance = new ImageTools();
                _instance.OnInit();
            }
            _instance.OnOpen(target, photo);
        }

        private void OnInit()
        {
            _popup = new Popup();
            _popup.AllowsTransparency = true;
            _popup.PopupAnimation = PopupAnimation.Fade;
            _popup.Closed += OnPopupClosed;
            // Makes this view the popup's content.
            Popup.CreateRootPopup(_popup, this);
        }

        private void OnOpen(UIElement parent, Photo photo)
        {
            _popup.PlacementTarget = parent;
            _popup.Placement = PlacementMode.Center;
            // With StaysOpen false, a click outside the popup closes it.
            _popup.StaysOpen = false;
            _popup.IsOpen = true;
            _photo = photo;
        }

        private void OnPopupClosed(object sender, EventArgs e)
        { 
        }
    }
}
