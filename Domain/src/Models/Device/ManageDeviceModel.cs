/*
 * Describes one device by id, nickname, model, serial number and reported firmware; the first four
 * note their source column in trailing comments.
 */
using Domain.Entities;

namespace Domain.Models.Device
{
    public class ManageDeviceModel
    {
        public int Id { get; set; } //rzMaster.DISK_TYPE
        public string? Nickname { get; set; } //rzMaster.RZ_NAME
        public RenneRixModel Model { get; set; } //rzMaster.MODEL_NAME
        public string SerialNumber { get; set; } = string.Empty; //rzMaster.CABINET_NUM
        public string ReportedFirmwareVersion { get; set; } = string.Empty;
    }
}
