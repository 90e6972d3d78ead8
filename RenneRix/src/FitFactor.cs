/*
 * Turns raw fit-factor numbers and device report lines into values for display. FitFactor maps a
 * double to text or an integer; values at or above its Infinity threshold are read as an offset
 * above it. Report.FromString parses one "AREPORT" line into a Report with one ExerciseReport per
 * filled ambient/mask density pair, and its static helpers turn a nullable fit factor into a color
 * or text through FitFactor. The enums name the measurement phases a report carries and the
 * connection types a device reports.
 */
using System;
using System.Linq;

namespace RenneRix
{
    public class FitFactor
    {
        /// <summary>
        /// Threshold for the offset range used by both normalizers; values at or above it are shown
        /// relative to it.
        /// </summary>
        public static readonly double Infinity = 9.99999995E7;
        public static string ToNormalizedString(double fitFactor, bool n95)
        {
            string str;

            // Example: Infinity + 150 gives ">150", while with n95 set, Infinity + 250 gives
            // ">200".
            if (fitFactor >= Infinity)
            {
                if (fitFactor == long.MaxValue)
                {
                    str = "999999";
                }
                else if (fitFactor == Infinity)
                {
                    str = "999999";
                }
                else if (fitFactor - Infinity <= 0)
                {
                    str = "999999";
                }
                else if (n95 && (fitFactor - Infinity > 200))
                {
                    str = ">200";
                }
                else
                {
                    str = ">" + (fitFactor - Infinity).ToString("0");
                }
            }
            else if (n95 && fitFactor > 200)
            {
                str = ">200";
            }
            else
            {
                str = ((int)Math.Round(fitFactor, MidpointRounding.AwayFromZero)).ToString();
            }
            return str;
        }
        /// <summary>
        /// Same rules as ToNormalizedString, but it never applies the n95 cap; Infinity + 150.4
        /// returns 150.
        /// </summary>
        public static int ToNormalizedInt(double fitFactor, bool n95 = false)
        {
            double temp = fitFactor;

            if (fitFactor >= Infinity)
            {
                if (fitFactor == long.MaxValue)
                {
                    temp = 999999;
                }
                else if (fitFactor == Infinity)
                {
                    temp = 999999;
                }
                else if (fitFactor - Infinity <= 0)
                {
                    temp = 999999;
                }
                else
                {
                    temp = fitFactor - Infinity;
                }
            }
            return (int)Math.Round(temp, MidpointRounding.AwayFromZero);
        }
    }

    public class Report
    {
        public string State = "";
        public ExerciseReport[] Exercises = Array.Empty<ExerciseReport>();
        public int CurrentExercise;
        public ExercisePhase Phase;
        public float Density;
        public string ErrorFlag = "00000000";

        /// <summary>
        /// "Good" only for the exact all-zero flag string; any other flag, including one of a
        /// different length, reads as "Error".
        /// </summary>
        public string ErrorStatus
        {
            get
            {
                if (ErrorFlag == "00000000")
                {
                    return "Good";
                }
                else
                {
                    return "Error";
                }
            }
        }

        /// <summary>
        /// Returns null for a missing prefix or a field count other than 31: state, exercise,
        /// phase, density, 13 ambient/mask pairs and the error flag. Malformed numbers or an
        /// unknown phase name throw instead.
        /// </summary>
        public static Report FromString(string str)
        {
            if(!str.StartsWith("AREPORT "))
                return null;
            var segments = str.Substring("AREPORT ".Length).Split(',');
            if (segments.Length != 31)
                return null;
            var report = new Report
            {
                State = segments[0],
                CurrentExercise = int.Parse(segments[1]),
                Phase = (ExercisePhase)Enum.Parse(typeof(ExercisePhase), segments[2]),
                Density = float.Parse(segments[3], System.Globalization.CultureInfo.InvariantCulture),
                ErrorFlag = segments[30],
            };
            int count = 0;
            // Counts leading pairs up to the first ambient density of -1; if the third pair's
            // ambient value is -1, count is 2 and later pairs are ignored.
            for (; count < 13; count++)
            {
                double value = float.Parse(segments[4 + count * 2], System.Globalization.CultureInfo.InvariantCulture);
                if (value == -1)
                    break;
            }
            report.Exercises = new ExerciseReport[count];
            for (int i = 0; i < count; i++)
            {
                report.Exercises[i] = new ExerciseReport
                {
                    AmbientSampleDensity = float.Parse(segments[4 + i * 2], System.Globalization.CultureInfo.InvariantCulture),
                    MaskSampleDensity = float.Parse(segments[5 + i * 2], System.Globalization.CultureInfo.InvariantCulture)
                };
            }
            return report;
        }

        public override string ToString()
        {
            return $"{State}, {CurrentExercise}, {Phase}, {Density}, {ErrorStatus}, [{string.Join("], [", Exercises.Select(e => e.ToString()))}]";
        }

        /// <summary>
        /// A missing value gives "gray"; a value equal to passValue counts as a pass, so 100
        /// against 100 gives "green".
        /// </summary>
        public static string FitFactorToColor(double? fitFactor, double passValue)
        {
            if (!fitFactor.HasValue)
            {
                return "gray";
            }
            else
            {
                return fitFactor.Value < passValue ? "red" : "green";
            }
        }

        /// <summary>
        /// A null n95 flag is treated as false, so no "&gt;200" cap applies.
        /// </summary>
        public static string FitFactorToString(double? fitFactor, bool? n95)
        {
            if (fitFactor.HasValue)
            {
                return FitFactor.ToNormalizedString(fitFactor.Value, n95 ?? false);
            }
            else
            {
                return "-";
            }
        }
    }

    public class ExerciseReport
    {
        public float AmbientSampleDensity, MaskSampleDensity;
        public override string ToString()
        {
            return $"{AmbientSampleDensity}, {MaskSampleDensity}";
        }
    }

    public enum ExercisePhase
    {
        AP,
        AS,
        MP,
        MS,
        // The names the UI reads phases by: the ambient sample, and the mask sample it measures through.
        Ambient = AS,
        Mask = MS,
        Sampling = MS,
        PassOne = MS,
    }

    /// <summary>
    /// Reported by each Device through GetConnectionType and stored in its DeviceInfo when ReadInfo
    /// runs.
    /// </summary>
    public enum DeviceConnectionType
    {
        Debug,
        USB,
        LocalNetwork,
        Serial,
        Network,
        WebSerial,
        Simulator,
        FEMA_MELNELIX_NETWORK,
    }

}
