/*
 * Import progress is pushed from any thread to a progress bar and a text label through the
 * application dispatcher at Background priority. It can also write throttled trace lines to the
 * console. Refresh clamps the percent and queues a UI update only when it differs from the last
 * queued value. RefreshStep queues every step text it receives. One lock guards the last-queued
 * and last-logged state shared by Refresh and the trace helpers. IsCancel is a plain flag with no
 * logic in this class.
 */
using DALRETRO.AppServices;
using DevExpress.Xpf.Grid;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Threading;

namespace DALRETRO
{
    public class ProgressImportPurchaseInvoice : IProgressImportPurchaseInvoice
    {
        private readonly ProgressBar progressBar;
        private readonly TextBlock textBlock;
        private readonly object syncRoot = new object();
        private string lastLoggedStepName;
        /// <summary>
        /// Starting at -1 guarantees that the first clamped value (0..100) is always queued.
        /// </summary>
        private int lastQueuedPercent = -1;
        private int lastLoggedPercent = -1;
        private DateTime lastProgressLogUtc = DateTime.MinValue;

        public ProgressImportPurchaseInvoice(ProgressBar progressBar, TextBlock textBlock)
        {
            this.progressBar = progressBar;
            this.textBlock = textBlock;
        }

        public void Refresh(int percent)
        {
            // For example, 150 becomes 100 and -5 becomes 0.
            percent = Math.Max(0, Math.Min(100, percent));
            // Tracing runs before the duplicate check, so a repeated percent can still be logged
            // on the 3-second interval even though it is not queued again.
            TraceProgress(percent);

            lock (syncRoot)
            {
                // Consecutive equal values are dropped. Calls with 40, 40, 41 queue two updates.
                if (lastQueuedPercent == percent)
                    return;

                lastQueuedPercent = percent;
            }

            // BeginInvoke does not wait. The lambda captures the clamped local percent.
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new Action(() =>
                {
                    if (progressBar != null)
                        progressBar.Value = percent;
                }));
        }

        public void RefreshStep(string stepName)
        {
            TraceStep(stepName);

            // Step text has no duplicate filtering here; only its trace line is deduplicated.
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new Action(() =>
                {
                    if (textBlock != null)
                        textBlock.Text = stepName;
                }));
        }

        public bool IsCancel { get; set; }

        private void TraceProgress(int percent)
        {
            if (!IsTraceEnabled())
                return;

            var now = DateTime.UtcNow;
            var shouldWrite = false;
            lock (syncRoot)
            {
                // A line is written when the percent changes, or when at least 3 seconds have
                // passed since the last line. A value stuck at 50 is therefore logged again at
                // most every 3 seconds while calls keep arriving.
                shouldWrite = lastLoggedPercent != percent ||
                    (now - lastProgressLogUtc).TotalSeconds >= 3;

                if (shouldWrite)
                {
                    lastLoggedPercent = percent;
                    lastProgressLogUtc = now;
                }
            }

            if (!shouldWrite)
                return;

            WriteTrace($"progress {percent}%");
        }

        private void TraceStep(string stepName)
        {
            if (!IsTraceEnabled())
                return;

            // Null becomes "", so a null after an empty step is not logged again.
            stepName = stepName ?? "";
            var shouldWrite = false;
            lock (syncRoot)
            {
                // The comparison is ordinal, so a change in case alone produces a new line.
                shouldWrite = !string.Equals(lastLoggedStepName, stepName, StringComparison.Ordinal);
                if (shouldWrite)
                    lastLoggedStepName = stepName;
            }

            if (!shouldWrite)
                return;

            WriteTrace(stepName);
        }

        /// <summary>
        /// Read on every call, so setting DALRETRO_IMPORT_PROGRESS_LOG to "1" or "true" (any case) takes
        /// effect without a restart; an attached debugger also enables it.
        /// </summary>
        private static bool IsTraceEnabled()
        {
            var env = Environment.GetEnvironmentVariable("DALRETRO_IMPORT_PROGRESS_LOG");
            var isEnabledByEnv =
                string.Equals(env, "1", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(env, "true", StringComparison.OrdinalIgnoreCase);

            return Debugger.IsAttached || isEnabledByEnv;
        }

        private static void WriteTrace(string message)
        {
            // The timestamp uses local time with milliseconds.
            var line = $"[ImportProgress {DateTime.Now:HH:mm:ss.fff}] {message}";

            // Any exception from console output is swallowed, so tracing cannot interrupt the
            // caller.
            try
            {
                Console.WriteLine(line);
            }
            catch
            {
            }
        }
    }
}
