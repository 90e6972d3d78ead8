/*
 * Fit-test settings whose properties start from the matching default constants, with separate
 * generator on and off timings for N95 mode; Copy gives an independent duplicate.
 */
namespace BlazorSharedUI.Models
{
    public class FitTestSetting
    {
        public const int defaultConcentrationWarningLevel = 30000;
        public const int defaultGeneratorOn = 3000;
        public const int defaultGeneratorOff = 5000;
        public const int defaultGeneratorOnN95 = 100;
        public const int defaultGeneratorOffN95 = 500;
        

        public int concentrationWarningLevel { get; set; } = defaultConcentrationWarningLevel;
        public int generatorOnN95 { get; set; } = defaultGeneratorOnN95;
        public int generatorOn { get; set; } = defaultGeneratorOn;
        public int generatorOffN95 { get; set; } = defaultGeneratorOffN95;
        public int generatorOff { get; set; } = defaultGeneratorOff;
        public string currentPrinter { get; set; } = string.Empty;

        public const bool defaultEndTestOnFitFactorFail = false;
        /// <summary>
        /// Has no initializer, so it starts false; defaultEndTestOnFitFactorFail is not applied
        /// here, and changing that constant leaves new instances unchanged.
        /// </summary>
        public bool endOnFitFactorFail { get; set; }       

        public bool autoPrint { get; set; }
        public bool printFailedFitTest { get; set; }


        /// <summary>
        /// MemberwiseClone is shallow, but every member is a value type or an immutable string, so
        /// edits to the copy never reach the original.
        /// </summary>
        public FitTestSetting Copy()
        {
            return (FitTestSetting)this.MemberwiseClone();
        }


    }
}
