namespace Domain.Entities
{
    /// <summary>
    /// Purge and sample values are whole numbers; their units are not stated here.
    /// </summary>
    internal class Protocol : _BaseEntity
    {
        public Protocol()
        {

        }

        public string Name { get; set; } = default!;
        public int AmbientPurge { get; set; }
        public int AmbientSample { get; set; }
        public int MaskPurge { get; set; }
        /// <summary>
        /// Stored by ordinal with explicit values, so existing numbers must not change.
        /// </summary>
        public ProtocolAlgorithm Algorithm { get; set; }

        public int TestingPeriod { get; set; }

        // This is the per exercise requirement that if a user falls bellow 100 fit factor during an exercise, then the user will fail the test
        public bool EndOnExerciseFail { get; set; } = false;

        /// <summary>
        /// Defaults to null despite the non-nullable type, so it is only filled when loaded.
        /// </summary>
        public List<ProtocolExercise> Exercises { get; set; } = default!;


    }

    public enum ProtocolAlgorithm
    {
        Normal = 0,
        TwoAmbientSamples = 1
    }
}
