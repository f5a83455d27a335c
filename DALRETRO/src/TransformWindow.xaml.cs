/*
 * Shows the progress of an IDataTransormatorService. The constructor subscribes to
 * ProgressChanged, and each event copies the service's StepName and Percent into the text block
 * and progress bar on the UI dispatcher.
 */
using System.Windows;
using DALRETRO.AppServices;

namespace DALRETRO
{
    public partial class TransformWindow
    {
        #region [ Fields ]

        private readonly IDataTransormatorService _transformService;

        #endregion

        #region [ Construcor ]
        public TransformWindow(IDataTransormatorService transformService)
        {
            InitializeComponent();
            this._transformService = transformService;
            transformService.ProgressChanged += TransformService_ProgressChanged;
            Closed += TransformWindow_Closed;
        }

        private void TransformWindow_Closed(object sender, System.EventArgs e)
        {
            // Only this Closed handler is detached; the ProgressChanged subscription stays on the
            // service.
            Closed -= TransformWindow_Closed;
        }
        #endregion

        private void TransformService_ProgressChanged(object sender, System.EventArgs e)
        {
            // Invoke is synchronous, so the thread raising the event waits until the text and bar
            // are updated. This lets the service raise the event from any thread.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new System.Action(() =>
                {
                    txtStepName.Text = _transformService.StepName;
                    progressBar.Value = (double)_transformService.Percent;
                })
            );
        }
    }
}
