/*
 * Runs one respirator fit test on a device and exposes its live progress and final result as
 * properties for a UI to poll. Run enables remote mode, optionally N95 mode, and starts the
 * protocol macro. It then requests a device report every 500 ms, updating per-exercise, current
 * and overall fit factors until the device reports state "F", a report fails, the test fails early
 * or it is cancelled. After a normal finish, fit factors are recomputed from the final report with
 * either the two-ambient or the per-exercise ambient averaging, and pass or fail is judged against
 * the respirator's pass level. Cancel only sets a flag that the polling loop checks.
 */
using Api.Client;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json.Nodes;
using BlazorSharedUI;
using Serilog;
using Serilog.Events;
using Microsoft.AspNetCore.Components;

namespace BlazorSharedUI
{
    public class FitTest
    {
        static readonly ILogger logger = Log.ForContext<FitTest>();

        /// <summary>
        /// When true, a low ambient reading during the final measurement does not fail or cancel
        /// the test.
        /// </summary>
        static bool isDebug = false;

        /// <summary>
        /// Set by Cancel, by the low-ambient backstop and by the early-fail check. The loop
        /// condition reads it, and after the loop it selects the stop-action path instead of the
        /// final result calculation.
        /// </summary>
        bool cancelled = false;

        /// <summary>
        /// Holds one entry per protocol exercise, with null for exercises not yet finished. Run
        /// replaces the array with a new one each time a test starts.
        /// </summary>
        public double?[] FitFactors { get; private set; } = Array.Empty<double?>();
        /// <summary>
        /// Holds the most recent report received by the polling loop in Run.
        /// </summary>
        public RenneRix.Report CurrentReport { get; private set; } = new();

        RenneRix.Device m_Device;
        /// <summary>
        /// Selects whether N95 mode is started and stopped, and which minimum ambient value the
        /// backstop uses.
        /// </summary>
        bool m_IsN95;


        public FitTest(RenneRix.Device device, bool isN95)
        {
            m_Device = device;
            m_IsN95 = isN95;
        }

        public double? CurrentAmbient { get; private set; }
        public double? CurrentMask { get; private set; }
        public double? CurrentFitFactor { get; private set; }
        public double? OverallFitFactor { get; private set; }
        public double AverageAmbient { get; private set; }
        public bool Completed { get; private set; } = false;
        public bool Started { get; private set; } = false;
        public bool Failed { get; private set; } = false;
        public bool FailedEarly { get; private set; } = false;
        public bool FailedAmbient { get; private set; } = false;
        public bool Running { get { return Started && !Completed; } }
        public bool Errored { get; private set; } = false;
        public int CurrentExercise { get; private set; } = 0;

        /// <summary>
        /// For example, ambient 5000 and mask 25 give 200. Any mask value of zero or below takes
        /// the else branch.
        /// </summary>
        static double CalcFitFactor(double mask, double ambient)
        {
            //ambient / mask is how many times better the area outside the mask's ambient measurement is compared to area inside the mask
            //and therefor a ratio for how good a mask is at protection and how easily air leaks inward to cause mask bypass.
            //A zero mask reading would lead to division by zero, so a very large fit factor is returned instead:
            //(ambient / 0.01) + 99 999 999.5
            if (mask > 0)
                return ambient / mask;
            else
                return (ambient / 0.01) + 99999999.5;
        }

        /// <summary>
        /// Harmonic mean of the exercises that have a value: null entries are skipped entirely. For
        /// example, 100 and 400 give inverse 0.01 + 0.0025 = 0.0125, and 2 / 0.0125 = 160. With no
        /// values the result is 0 / 0, which is NaN.
        /// </summary>
        static double CalcOverallFitFactor(double?[] fitFactors)
        {
            double inverse = 0;
            int count = 0;

            foreach (double? fitFactor in fitFactors)
            {
                if (fitFactor.HasValue)
                {
                    inverse += 1 / fitFactor.Value;
                    count++;
                }
            }

            return count / inverse;
        }

        /// <summary>
        /// Divides by the full array length, so null entries add nothing to the inverse sum and act
        /// as infinitely good exercises. The result is the best overall fit factor still reachable.
        /// For example, with 3 exercises and one finished at 50, 3 / 0.02 = 150. With none
        /// finished, the division by zero gives positive infinity.
        /// </summary>
        static double CalcMaximumFitFactor(double?[] fitFactors)
        {
            double inverse = 0;

            foreach (double? fitFactor in fitFactors)
            {
                if (fitFactor.HasValue)
                {
                    inverse += 1 / fitFactor.Value;
                }
            }

            return fitFactors.Length / inverse;
        }

        /// <summary>
        /// Because the method is async void, the caller cannot await it and observes progress only
        /// through the properties. Setup must happen in this order: remote, then N95, then macro.
        /// Each failure undoes the earlier steps and sets Errored and Completed, so the UI sees a
        /// finished errored test.
        /// </summary>
        public async void Run(ProtocolModel protocol, RespiratorModel respirator, bool endOnExerciseFailOverride, int minAmbient, int minAmbientN95)
        {
            bool twoAmbient = protocol.Algorithm == ProtocolAlgorithm.UseTwoAmbientExercises;

            // Reset in case we're running twice
            cancelled = false;
            Errored = false;
            Completed = false;
            Started = false;
            Failed = false;
            FailedEarly = false;
            FailedAmbient = false;
            OverallFitFactor = null;

            if (!await m_Device.EnableRemote(true))
            {
                logger.Error("Failed to start macro: couldn't enable remote");
                Console.WriteLine("Failed to start macro: couldn't enable remote");
                Errored = true;
                Completed = true;
                return;
            }

            if (m_IsN95)
            {
                if (!await m_Device.StartN95(true))
                {
                    logger.Error("Failed to start N95 mode");
                    Console.WriteLine("Failed to start N95 mode");
                    await m_Device.DisableRemote(true);
                    Errored = true;
                    Completed = true;
                    return;
                }
            }

            if (!await m_Device.StartMacro(protocol))
            {
                logger.Error("Failed to start fit test");
                Console.WriteLine("Failed to start fit test");
                await m_Device.StopN95(true); // Stopping works when not N95 as well
                await m_Device.DisableRemote(true);
                Errored = true;
                Completed = true;
                return;
            }

            Started = true;
            // The array is sized from the protocol, and the loop below indexes report.Exercises up
            // to this length, so each report must carry at least that many exercises.
            FitFactors = new double?[protocol.Exercises.Count];
            // These values are filled only when the device reports state "F", and they feed the
            // final calculation after the loop.
            double firstAmbient = 0, lastAmbient = 0;
            double[] maskValues = Array.Empty<double>();
            double[] ambientValues = Array.Empty<double>();

            // Empty the buffer in case we have any stale reports
            m_Device.ClearReportBuffer();

            // get device report and update ui every 500ms
            while (!cancelled)
            {
                // eye towards reducing this if there are any issues with the device falling behind or
                // with it resending stale data, but 500ms seems reasonable
                await Task.Delay(500);

                // On a missing report, the device is stopped and remote mode disabled here.
                // Errored then sends the cleanup path after the loop, which issues StopAction,
                // StopN95 for N95 tests and DisableRemote again.
                RenneRix.Report? report = await m_Device.RequestReport();
                if (report == null)
                {
                    logger.Error("Failed to get report from device");
                    Console.WriteLine("Failed to get report from device");

                    if (!await m_Device.StopAction(true))
                    {
                        logger.Error("Failed to stop action");
                        Console.WriteLine("Failed to stop action");
                    }

                    if (!await m_Device.DisableRemote(true))
                    {
                        logger.Error("Failed to disable remote");
                        Console.WriteLine("Failed to disable remote");
                    }

                    Errored = true;
                    Completed = true;
                    break;
                }
                CurrentReport = report;
                CurrentExercise = report.CurrentExercise;

                // The first exercise/current exercise are counted differently -
                // one indexed and zero indexed respectively.
                int zeroIndexedCurrentEx = CurrentExercise - 1;
                // Exercises index -1 is the abort/finish state. Thus, we need to
                // prevent the current exercise index from dipping below zero.
                if (zeroIndexedCurrentEx >= 0)
                {
                    // Exercises before the current one, and the current one once the state is "F",
                    // get a fit factor; the rest are null. For example, CurrentExercise 3 gives
                    // zero-indexed 2, so indices 0 and 1 are computed and index 2 onward is null.
                    for (int i = 0; i < FitFactors.Length; i++)
                    {
                        RenneRix.ExerciseReport exerciseReport = report.Exercises[i];
                        if (i < zeroIndexedCurrentEx || (i == zeroIndexedCurrentEx && report.State == "F"))
                        {
                            double ambientMeasurement = exerciseReport.AmbientSampleDensity;
                            if (protocol.Algorithm == ProtocolAlgorithm.UseTwoAmbientExercises)
                            {
                                // During the live display, the two-ambient algorithm uses exercise
                                // 0's ambient for every exercise.
                                ambientMeasurement = report.Exercises[0].AmbientSampleDensity;
                            }
                            FitFactors[i] = CalcFitFactor(exerciseReport.MaskSampleDensity, ambientMeasurement);
                        }
                        else
                        {
                            FitFactors[i] = null;
                        }
                    }
                    if (report.State == "F")
                    {
                        // Fit test is over. We want to show the mask's final fit factor
                        int lastExerciseIndex = FitFactors.Length - 1;
                        CurrentMask = report.Exercises[lastExerciseIndex].MaskSampleDensity;
                    }
                    else if (report.Phase == RenneRix.ExercisePhase.PassOne)
                    {
                        // Backstop. This check only runs once during the final measurement.
                        if (CurrentAmbient.HasValue)
                        {
                            // CurrentAmbient here still holds the value from the previous report,
                            // because it is reassigned further down. Setting cancelled does not
                            // break, so the rest of this iteration runs and the loop ends at its
                            // next condition check.
                            if (CurrentAmbient.Value < (m_IsN95 ? minAmbientN95 : minAmbient))
                            {
                                if(!isDebug)
                                {
                                    Failed = true;
                                    FailedAmbient = true;
                                    cancelled = true;
                                }
                            }
                        }
                        // During this phase, the live density reading is the mask sample.
                        CurrentMask = report.Density;
                    }
                    else
                    {
                        CurrentMask = null;
                    }

                    if (protocol.Algorithm == ProtocolAlgorithm.UseExerciseAmbients)
                    {
                        // The index guard keeps the read of report.Exercises within the protocol's
                        // exercise count.
                        if (zeroIndexedCurrentEx < protocol.Exercises.Count)
                        {
                            // This relies on the phase enum ordering, where phases after Ambient
                            // compare greater than it.
                            if (report.Phase > RenneRix.ExercisePhase.Ambient) // After ambient
                            {
                                CurrentAmbient = report.Exercises[zeroIndexedCurrentEx].AmbientSampleDensity;
                            }
                            else if (report.Phase == RenneRix.ExercisePhase.Ambient)
                            {
                                CurrentAmbient = report.Density;
                            }
                            else
                            {
                                CurrentAmbient = null;
                            }
                        }
                    }
                    else // With Two ambients we always use the first exercise's ambient
                    {
                        // Exercise 0's ambient becomes available once the first exercise is past
                        // its ambient phase or a later exercise is running.
                        if (zeroIndexedCurrentEx > 0 || report.Phase > RenneRix.ExercisePhase.Ambient) // not ambient phase
                        {
                            CurrentAmbient = report.Exercises[0].AmbientSampleDensity;
                        }
                        else
                        {
                            CurrentAmbient = null;
                        }
                    }

                    if (CurrentAmbient != null && CurrentMask != null)
                    {
                        CurrentFitFactor = CalcFitFactor(CurrentMask.Value, CurrentAmbient.Value);
                    }
                    else
                    {
                        CurrentFitFactor = null;
                    }

                    // Runs only after at least one exercise is complete. An early fail breaks out
                    // at once, skipping the state "F" block below. For example, at pass level 100
                    // a single first result of 50 out of 3 exercises still allows 150, so the test
                    // continues.
                    if (zeroIndexedCurrentEx > 0)
                    {
                        OverallFitFactor = CalcOverallFitFactor(FitFactors);
                        if ((protocol.EndOnExerciseFail || endOnExerciseFailOverride) && CalcMaximumFitFactor(FitFactors) < respirator.FitFactorPassLevel)
                        {
                            Failed = true;
                            FailedEarly = true;
                            cancelled = true;
                            break;
                        }
                    }
                }

                // This check also runs when the current exercise is zero, which is the
                // abort/finish index.
                if (report.State == "F")
                {
                    // We're done
                    logger.Error("Fit test completed for device {DeviceName}", m_Device.GetInfo().Name);
                    Console.WriteLine("Fit test completed for device " + m_Device.GetInfo().Name);

                    // The last ambient comes from the final entry of report.Exercises. Mask values
                    // are limited to the protocol's exercise count, but ambient values are not, so
                    // they can include a trailing ambient entry.
                    firstAmbient = report.Exercises[0].AmbientSampleDensity;
                    lastAmbient = report.Exercises.Last().AmbientSampleDensity;
                    maskValues = report.Exercises.Take(protocol.Exercises.Count).Select(e => (double)e.MaskSampleDensity).ToArray();
                    ambientValues = report.Exercises.Select(e => (double)e.AmbientSampleDensity).ToArray();
                    break;
                }
            }

            // Errored and cancelled runs keep the live fit factors and skip the final
            // recalculation and the pass/fail decision.
            if (Errored || cancelled)
            {
                await m_Device.StopAction(true);
            }
            else
            {
                if (twoAmbient)
                {
                    // Two Ambient algorithm
                    if (maskValues.Length == 0)
                    {
                        // Not sure how this could happen, but we'd fail to calculate and end up overwriting the protocol results
                        // if we didn't catch this
                        throw new InvalidOperationException("Mask sample array was empty after fit test completed without cancellation");
                    }

                    // For example, a first ambient of 4000 and a last of 6000 give 5000, and a
                    // mask of 25 then gives 200.
                    AverageAmbient = (firstAmbient + lastAmbient) / 2;

                    for (int i = 0; i < protocol.Exercises.Count; i++)
                    {
                        FitFactors[i] = CalcFitFactor(maskValues[i], AverageAmbient);
                    }
                    OverallFitFactor = CalcOverallFitFactor(FitFactors);
                }
                else
                {
                    // One ambient algorithm
                    AverageAmbient = ambientValues.Average();

                    // Each exercise uses the mean of its own ambient and the next entry's ambient,
                    // so ambientValues needs at least one more entry than there are exercises. For
                    // example, ambients 4000 and 6000 with mask 50 give 100.
                    for (int i = 0; i < protocol.Exercises.Count; i++)
                    {
                        FitFactors[i] = CalcFitFactor(maskValues[i], (ambientValues[i] + ambientValues[i + 1]) / 2);
                    }
                    OverallFitFactor = CalcOverallFitFactor(FitFactors);
                }
                // OverallFitFactor was just assigned, so this comparison works on a value and not
                // on null.
                Failed = OverallFitFactor < respirator.FitFactorPassLevel;
            }

            // Completed is set before the N95 and remote teardown, so results are visible while
            // that cleanup is still awaited.
            Completed = true;

            if (m_IsN95)
            {
                if (!await m_Device.StopN95(true))
                {
                    logger.Error("Failed to stop N95 after completed macro");
                    Console.WriteLine("Failed to stop N95 after completed macro");
                }
            }

            if (!await m_Device.DisableRemote(true))
            {
                logger.Error("Failed to disable remote after completed macro");
                Console.WriteLine("Failed to disable remote after completed macro");
            }
        }

        /// <summary>
        /// Sets only the flag. The loop sees it at its next condition check, so the report for an
        /// iteration already past that check is still processed, and StopAction is sent after the
        /// loop.
        /// </summary>
        public void Cancel()
        {
            cancelled = true;
        }
    }
}
