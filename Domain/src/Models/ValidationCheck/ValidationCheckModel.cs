/*
 * Records one validation check of a device: its date, particle count, zero check, maximum fit
 * factor, ambient and sample readings, N95 compliance and pass result.
 */
namespace Domain.Models.ValidationCheck{
    public class ValidationCheckModel{
        public int Id{get;set;}
        public DateTimeOffset CheckDate{get;set;}
        public float ParticleCount{get;set;}
        public float ZeroCheck{get;set;}
        public float MaximumFitFactor{get;set;}
        public float Ambient{get;set;}
        public float Sample{get;set;}
        public bool N95Compliant{get;set;}
        public bool Pass{get;set;}
        public int DeviceId{get;set;}
    }
}
