/*
 * Runs five stages on the thread pool while a one-shot timer requests cancellation after a random
 * 0 to 9 seconds, then checks that no stage is left enabled. DbOptimization creates the shared
 * cancellation source and races the stage loop against a task that ends only by cancellation. When
 * cancellation wins, it runs the stage cancel pass. It then classifies the final stage states.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using System.Threading;
using System.Threading.Tasks;

using Microsoft.VisualStudio.TestTools.UnitTesting;

using DALRETRO;

using DALRETRO.AppServices;
using DALRETRO.AppServices.Utils;
using DALRETRO.Domain;
using DALRETRO.UserConfiguration;

namespace DALRETRO.Tests
{
	[TestClass]
	public class DbOptimizationTest
	{
		/// <summary>
		/// Assigned inside DbOptimization's using block, so it is null before that and disposed
		/// after; the timer callback and the loop both read this field.
		/// </summary>
		private CancellationTokenSource cancellationTokenSource;
		private bool canceled = false;
		public List<OptimizationStage> Stages = new List<OptimizationStage>();

		/// <summary>
		/// Checks run in order, so the first match wins: states such as Success, Success, Canceled
		/// give Other. An empty list gives AllSuccess, because All is true when there are no
		/// elements.
		/// </summary>
		private DALRETRO.UserConfiguration.VDbOptimization.OptimizationCompletedResult DbOptimizationGetResult()
		{
			string prefix = $"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: ";

			Console.WriteLine($"{prefix}info:\t" + $"DbOptimizationGetResult() called");

			foreach (var Stage in Stages)
			{
				Console.WriteLine(prefix + $"{Enum.GetName(typeof(StageState), Stage.State)}");
			}

			if (Stages.All(x => x.State == StageState.Success))
			{
				return DALRETRO.UserConfiguration.VDbOptimization.OptimizationCompletedResult.AllSuccess;
			}
			else if (Stages.All(x => x.State == StageState.Canceled))
			{
				return DALRETRO.UserConfiguration.VDbOptimization.OptimizationCompletedResult.AllCanceled;
			}
			else if (Stages.All(x => x.State == StageState.Failure))
			{
				return DALRETRO.UserConfiguration.VDbOptimization.OptimizationCompletedResult.AllFailed;
			}
			else
			{
				return DALRETRO.UserConfiguration.VDbOptimization.OptimizationCompletedResult.Other;
			}
		}

		[TestMethod]
		public async Task RunAsync()
		{
			Stages.Clear();

			// Each command is a 10-second SQL wait, but the stage loop below does not run it; it
			// waits one second per enabled stage instead.
			Stages.Add(new OptimizationStage("test delay task 1", new SqlCommandHelper(CommandType.Text, $"waitfor delay '00:00:10'"), false));
			Stages.Add(new OptimizationStage("test delay task 2", new SqlCommandHelper(CommandType.Text, $"waitfor delay '00:00:10'"), true));
			Stages.Add(new OptimizationStage("test delay task 3", new SqlCommandHelper(CommandType.Text, $"waitfor delay '00:00:10'"), false));
			Stages.Add(new OptimizationStage("test delay task 4", new SqlCommandHelper(CommandType.Text, $"waitfor delay '00:00:10'"), true));
			Stages.Add(new OptimizationStage("test delay task 5", new SqlCommandHelper(CommandType.Text, $"waitfor delay '00:00:10'"), true));

			// Due time is Next(0, 10) whole seconds, so a draw of 4 gives 4000 ms, and a period of
			// -1 means the timer fires only once.
			_ = new Timer(new TimerCallback((_) => {
				Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: cancel optimization task...");

				try {
					cancellationTokenSource?.Cancel();
				} catch (ObjectDisposedException) {
					// The run already finished and released the source, so there is nothing to cancel.
				}
			}), null, new Random().Next(0, 10) * 1000, -1);

			DALRETRO.UserConfiguration.VDbOptimization.OptimizationCompletedResult result = await DbOptimization();

			Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: {Enum.GetName(typeof(DALRETRO.UserConfiguration.VDbOptimization.OptimizationCompletedResult), result)}");

			// However the run ended, every stage is expected to have been disabled by either the
			// loop or the cancel pass.
			Assert.IsTrue(Stages.All(x => x.IsStateEnabled == false));
		}

		private async Task ExecuteNonQueryEmulation()
		{
			Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: emulate a command execution...");

			await Task.Delay(1000).ConfigureAwait(false);
		}

		/// <summary>
		/// Cancellation is checked only after each one-second wait, so a request arriving mid-wait
		/// lets that wait finish but leaves that stage and all later ones unmarked; finished stages
		/// are set to Success and disabled.
		/// </summary>
		private Task DbOptimizeLoop() {
			return Task.Run(async () => {
				Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: start of DbOptimizeLoop()");
				
				foreach (var Stage in Stages)
				{
					Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: start executing stage: {Stage.Description} : '{Enum.GetName(typeof(StageState), Stage.State)}'");

					if (Stage.IsStateEnabled)
					{
						await ExecuteNonQueryEmulation();

						if (cancellationTokenSource?.IsCancellationRequested == true)
						{
							Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: warning\t: cancellation requested during stage execution...");
							break;
						}
						else
						{
							Stage.State = StageState.Success;

							Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: end executing stage: {Stage.Description} : '{Enum.GetName(typeof(StageState), Stage.State)}'");

							if (Stage.State == StageState.Success)
							{
								Stage.IsStateEnabled = false;   // force enabling state to false to avoid double execution of already completed stages
							}
						}
					}
				}

				Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: end of DbOptimizeLoop()");
			});
		}

		/// <summary>
		/// The completion source is never given a result, so its task can end only through the
		/// token callback, which turns a cancellation request into a TaskCanceledException for the
		/// caller.
		/// </summary>
		private async Task DbOptimizationCancellable(CancellationToken cancellationToken)
		{
			var tcs = new TaskCompletionSource<DALRETRO.UserConfiguration.VDbOptimization.OptimizationCompletedResult>();
			cancellationToken.Register(() =>
			{
				// TrySetCanceled succeeds only on the first call; false means the source had
				// already completed, and that fails the test.
				if (tcs.TrySetCanceled())
				{
					canceled = true;
				}
				else
				{
					Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: error :\t" + $"cannot cancel the task...");
					Assert.IsTrue(false);
				}
			});

			var t = DbOptimizeLoop();

			// WhenAny yields the first finished task and the second await unwraps it. If the loop
			// wins, this returns normally. If the token fires first, TaskCanceledException is
			// rethrown while the loop may still be in its current wait.
			await await Task.WhenAny(t, tcs.Task);
		}

		/// <summary>
		/// Visits every stage after a cancellation. An InProgress stage is cancelled at once if
		/// aborting is allowed; otherwise it is polled every 250 ms until it leaves InProgress.
		/// InProgress and Unprocessed stages are disabled, and stages in other states are left
		/// unchanged.
		/// </summary>
		private Task DbOptimizationCancelStages() {
			return Task.Run(async () => {
				Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: start of DbOptimizationCancelStages()");
				
				foreach (var Stage in Stages)
				{
					Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: start cancelling stage: {Stage.Description} : '{Enum.GetName(typeof(StageState), Stage.State)}'");

					if (Stage.State == StageState.InProgress) {
						if (Stage.AllowAborting == true) {
							Stage.Cancel();

							Stage.IsStateEnabled = false; // force enabling state to false to avoid double execution of already stopped stages

							Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: allowaborting - true:\t" + $"cancelled immediately");
						}
						else {
							Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: allowaborting - false:\t" + $"wait for execution to complete...");

							while (Stage.State == StageState.InProgress) {
								await Task.Delay(250).ConfigureAwait(false);
							}

							Stage.IsStateEnabled = false; // force enabling state to false to avoid double execution of already stopped stages

							Assert.AreEqual(Stage.State, StageState.Canceled);
						}
					}
					else if (Stage.State == StageState.Unprocessed) {
						Stage.IsStateEnabled = false; // force enabling state to false to avoid double execution of already stopped stages

						Assert.AreEqual(Stage.State, StageState.Canceled);
					}
				}
				
				Console.WriteLine($"[{DateTime.Now.ToLocalTime().ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)}]\t: end of DbOptimizationCancelStages()");
			});
		}

		private async Task<DALRETRO.UserConfiguration.VDbOptimization.OptimizationCompletedResult> DbOptimization() {

			// Storing the source in the field makes it visible to the timer and the loop; the
			// result is computed before the using block disposes it.
			using (cancellationTokenSource = new CancellationTokenSource()) {
				try	{
					await DbOptimizationCancellable(cancellationTokenSource.Token);
				} catch (TaskCanceledException) {
					await DbOptimizationCancelStages();
				}

				return DbOptimizationGetResult();
			}
		}
	}
}
