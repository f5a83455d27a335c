using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace DALRETRO.Controls
{
    // INFO: https://www.codeproject.com/Articles/36468/WPF-HardwareHost-For-Toolbars
    public class VisualTargetPresentationSource : PresentationSource
    {
        /// <summary>
        /// Set only by Dispose; once true, later Dispose calls do nothing.
        /// </summary>
        private bool _isDisposed;
        private VisualTarget _visualTarget;

        /// <summary>
        /// Initializes a new instance of the VisualTargetPresentationSource.
        /// </summary>
        /// <param name="hostVisual">HostVisual that contains VisualTarget</param>
        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            // The VisualTarget must exist before AddSource, because the framework gets this
            // source's composition target through GetCompositionTargetCore, which returns this
            // field.
            _visualTarget = new VisualTarget(hostVisual);
            AddSource();
        }

        /// <summary>
        /// Gets value indicating whether this source has been disposed.
        /// </summary>
        public override bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
        }

        /// <summary>
        /// Gets the size of this source, i.e. the size of the root visual.
        /// </summary>
        public Size DesiredSize
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the CompositionTarget instance that is used to provide
        /// for this PresentationSource instance.
        /// </summary>
        protected override CompositionTarget GetCompositionTargetCore()
        {
            return _visualTarget;
        }

        /// <summary>
        /// Gets or sets the root visual.
        /// </summary>
        public override Visual RootVisual
        {
            get
            {
                return _visualTarget.RootVisual;
            }

            set
            {
                Visual oldRoot = _visualTarget.RootVisual;

                // Set the root visual on the VisualTarget.
                _visualTarget.RootVisual = value;

                // Hook the input subscription to the root visual
                RootChanged(oldRoot, value);


                // A UIElement root is measured with unlimited space and arranged at its natural
                // size, so DesiredSize tells a host how large to make this source.
                if (value is UIElement rootElement)
                {
                    rootElement.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    rootElement.Arrange(new Rect(rootElement.DesiredSize));
                    DesiredSize = rootElement.DesiredSize;
                }
                else
                {
                    // A plain Visual cannot be measured, so the reported size is zero.
                    DesiredSize = new Size(0, 0);
                }
            }
        }

        /// <summary>
        /// Dispose the VisualTargetPresentationSource
        /// </summary>
        internal void Dispose()
        {
            // Repeated calls return here, so RemoveSource runs at most once.
            if (_isDisposed)
                return;

            // Inform the framework that this PresentationSource is about to go away.
            this.RemoveSource();
            _isDisposed = true;
        }
    }
}
