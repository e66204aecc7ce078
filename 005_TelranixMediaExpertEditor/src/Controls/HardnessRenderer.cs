/*
 * Turns a geometry, a fill brush and a hardness value into a bitmap and a fitted geometry, doing
 * the heavy work on a short-lived background thread and publishing the result on the thread that
 * created the renderer. Every setter funnels into Invalidate, which marks the renderer dirty and,
 * once Start has been called, queues a single BeginRender on the owner's dispatcher however many
 * setters fire in a row. BeginRender bumps a version counter and starts a worker that runs Render
 * inside its own dispatcher loop. Render drops its output if the flag was set again or a newer
 * version began; otherwise it posts the result to the owner thread, which checks once more before
 * updating the outputs and raising Completed.
 */
using System;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.Controls
{
    public sealed class HardnessRenderer : DispatcherObject
    {
        private Brush _fill;
        private Geometry _geometry;
        private double _geometryHeight;
        private double _geometryWidth;
        private double _hardness;
        /// <summary>
        /// True from the first setter change until the next BeginRender clears it; while it is set,
        /// further setter calls queue nothing more, and any render in progress throws its result
        /// away.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Incremented by each BeginRender on the owner thread and read by the workers; volatile so
        /// that a worker's comparison sees the latest increment.
        /// </summary>
        private volatile int _renderVersion;
        [ThreadStatic]
        private static int _workerRenderVersion;
        private double _rotationAngle;
        private bool _useGeometryRatio;
        private bool _useInputGeometry;

        public HardnessRenderer()
            : base()
        {
            // Sizes and angle start as NaN, not zero. Setting Hardness to 1 changes it from its
            // default of 0, so the constructor leaves the renderer dirty and the first Start
            // always queues a render.
            _geometryHeight = Double.NaN;
            _geometryWidth = Double.NaN;
            _rotationAngle = Double.NaN;
            Hardness = 1D;
        }

        private void BeginRender()
        {
            // The flag is cleared before the worker starts. Any setter that runs after this point
            // sets it again and queues a fresh BeginRender. Each render also gets its own version
            // number, which lets a running render detect that a newer one has started.
            _isDirty = false;
            var version = ++_renderVersion;

            // With no geometry, or with a width or height of zero or less, there is nothing to
            // draw: both outputs are cleared and Completed is raised synchronously on the owner
            // thread, with no worker started.
            if (_geometry == null || _geometryHeight <= 0D || _geometryWidth <= 0D)
            {
                RenderedBitmap = null;
                RenderedGeometry = null;
                OnComplete();
                return;
            }

            // Each render gets its own low-priority background thread. A newer render may overlap
            // an older one, and only the latest one that finishes while the flag is still clear
            // publishes its result.
            var thread = new Thread(() =>
                {
                    _workerRenderVersion = version;
                    RenderDispatch();
                })
            {
                IsBackground = true,
                Name = "HardnessRenderer",
                Priority = ThreadPriority.Lowest
            };

            // The worker hosts its own Dispatcher and builds WPF media objects, which WPF expects
            // on a single-threaded apartment thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Called by every setter after its field changes; before Start it only sets the flag,
        /// which Start checks later.
        /// </summary>
        private void Invalidate()
        {
            if (_isDirty)
            {
                return;
            }

            _isDirty = true;

            if (IsStarted)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(BeginRender));
            }
        }

        private void OnComplete()
        {
            var handler = Completed;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs on the worker and reads the renderer's current fields, not a copy taken by
        /// BeginRender; a setter that changes a field meanwhile also sets the flag, so such a mixed
        /// result fails one of the two checks below.
        /// </summary>
        private void Render()
        {
            Geometry geometry = null;
            BitmapSource image = null;
            var version = _workerRenderVersion;

            if (_geometry != null)
            {
                // Adjust the input geometry to the parameter set
                geometry = _useInputGeometry
                    ? _geometry
                    : GeometryHelper.GenerateGeometry(_geometry, _geometryWidth, _geometryHeight, _rotationAngle, _useGeometryRatio);

                // Generate the hardness brush for the geometry
                image = BrushHelper.GenerateBrush(_fill, geometry, _hardness);
            }

            // Stale work is dropped before anything is posted; shutting down this thread's
            // dispatcher lets Dispatcher.Run in RenderDispatch return, so the thread ends.
            if (_isDirty || version != _renderVersion)
            {
                Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                return;
            }

            // Send rendering to the UI
            var updateUI = new Action(
                () =>
                    {
                        // Checked again on the owner thread, because a setter or a newer
                        // BeginRender may have run while this delegate was queued.
                        if (_isDirty || version != _renderVersion)
                        {
                            return;
                        }

                        RenderedGeometry = geometry;
                        RenderedBitmap = image;
                        OnComplete();
                    });
            // Dispatcher is the renderer's own, belonging to the thread that created it, while
            // Dispatcher.CurrentDispatcher below is the worker's.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, updateUI);

            // Shutdown the dispatcher for this thread
            Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
        }

        private void RenderDispatch()
        {
            // Use dispatcher for Freezable's support
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(Render));
            // Blocks until the shutdown queued by Render is processed; Render runs as the first
            // queued item once the loop starts.
            Dispatcher.Run();
        }

        public Brush Fill
        {
            get
            {
                return _fill;
            }
            set
            {
                if (_fill == value)
                {
                    return;
                }

                // Freezing lets the worker thread read the brush; the caller's brush becomes
                // read-only after this, and Freeze throws if it cannot be frozen.
                if (value != null && !value.IsFrozen)
                {
                    value.Freeze();
                }

                _fill = value;
                Invalidate();
            }
        }

        public Geometry Geometry
        {
            get
            {
                return _geometry;
            }
            set
            {
                if (_geometry == value)
                {
                    return;
                }

                // Frozen for the same reason as Fill, so that the worker can read it and, with
                // UseInputGeometry, publish it as RenderedGeometry.
                if (value != null && !value.IsFrozen)
                {
                    value.Freeze();
                }

                _geometry = value;
                Invalidate();
            }
        }

        public double GeometryHeight
        {
            get
            {
                return _geometryHeight;
            }
            set
            {
                if (_geometryHeight == value)
                {
                    return;
                }

                // Negative values throw; zero is accepted and makes BeginRender skip the worker
                // and clear the outputs.
                if (value < 0D)
                {
                    throw new ArgumentOutOfRangeException();
                }

                _geometryHeight = value;
                Invalidate();
            }
        }

        public double GeometryWidth
        {
            get
            {
                return _geometryWidth;
            }
            set
            {
                if (_geometryWidth == value)
                {
                    return;
                }

                if (value < 0D)
                {
                    throw new ArgumentOutOfRangeException();
                }

                _geometryWidth = value;
                Invalidate();
            }
        }

        public double Hardness
        {
            get
            {
                return _hardness;
            }
            set
            {
                if (_hardness == value)
                {
                    return;
                }

                // No range check: any value, including the constructor's 1, goes straight to
                // BrushHelper.
                _hardness = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set once by Start and never cleared.
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// Written only on the owner thread, by BeginRender or by the posted update, and holds the
        /// last published result.
        /// </summary>
        public BitmapSource RenderedBitmap { get; private set; }

        public Geometry RenderedGeometry { get; private set; }

        public double RotationAngle
        {
            get
            {
                return _rotationAngle;
            }
            set
            {
                if (_rotationAngle == value)
                {
                    return;
                }

                _rotationAngle = value;
                Invalidate();
            }
        }

        public bool UseGeometryRatio
        {
            get
            {
                return _useGeometryRatio;
            }
            set
            {
                if (_useGeometryRatio == value)
                {
                    return;
                }

                _useGeometryRatio = value;
                Invalidate();
            }
        }

        public bool UseInputGeometry
        {
            get
            {
                return _useInputGeometry;
            }
            set
            {
                if (_useInputGeometry == value)
                {
                    return;
                }

                _useInputGeometry = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Raised on the owner thread after each published result, including the cleared one for a
        /// missing geometry or size; a discarded render raises nothing.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Calling it again does nothing. Setter changes made before the first call collapse into
        /// this one queued render.
        /// </summary>
        public void Start()
        {
            if (IsStarted)
            {
                return;
            }

            IsStarted = true;

            if (_isDirty)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(BeginRender));
            }
        }
    }
}
