/*
 * Validation-check thresholds kept as two parallel sets, standard and N95, each property starting
 * from its default constant; isN95Mode is stored alongside them, but the class itself never
 * switches between the sets.
 */
namespace BlazorSharedUI.Models
{
    public class ValidationSetting
    {
        public const int minAmbientDefault = 1000;
        public const int highAmbientDefault = 30000;
        public const int zeroCheckDefault = 30;
        public const int fitFactorCheckDefault = 25000;

        public const int minAmbientDefaultN95 = 30;
        public const int highAmbientDefaultN95 = 30000;
        public const int zeroCheckDefaultN95 = 1;
        public const int fitFactorCheckDefaultN95 = 200;


        /// <summary>
        /// Each level has an _n95 twin with its own default, for example 1000 versus 30 for minimum
        /// particles; high ambient defaults to 30000 in both sets, through separate constants.
        /// </summary>
        public int minParticlePassLevel { get; set; } = minAmbientDefault;
        public int minParticlePassLevel_n95 { get; set; } = minAmbientDefaultN95;
        public int highAmbientLevel { get; set; } = highAmbientDefault;
        public int highAmbientLevel_n95 { get; set; } = highAmbientDefaultN95;
        public int zeroCountPassLevel { get; set; } = zeroCheckDefault;
        public int zeroCountPassLevel_n95 { get; set; } = zeroCheckDefaultN95;
        public int fitFactorPassLevel { get; set; } = fitFactorCheckDefault;
        public int fitFactorPassLevel_n95 { get; set; } = fitFactorCheckDefaultN95;
        public bool isN95Mode { get; set; }
        
        /// <summary>
        /// A shallow clone is enough here because every member is an int or a bool, so the copy is
        /// fully independent.
        /// </summary>
        public ValidationSetting Copy()
        {
            return (ValidationSetting)this.MemberwiseClone();
        }


    }
}
