/*
 * A device record with a serial number, optional nickname, model and reported firmware version;
 * the constructor sets both non-nullable strings to empty, so a new instance starts without nulls.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    internal class RenneRix : _BaseEntity
    {
        public RenneRix()
        {
            SerialNumber = "";
            ReportedFirmwareVersion = "";
        }

        public string SerialNumber { get; set; }
        public string? Nickname { get; set; }
        public RenneRixModel Model { get; set; }
        public string ReportedFirmwareVersion { get; set; }
        public string? ExternalId { get; set; }
    }

    public enum RenneRixModel
    {
        Regular,
        Pro
    }
}
