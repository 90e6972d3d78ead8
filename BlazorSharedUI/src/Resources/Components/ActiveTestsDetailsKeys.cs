/*
 * Text constants for respirator size, serial number, port or connection, and exercises.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class ActiveTestsDetailsKeys
    {
        public const string RespiratorSize = "Respirator Size";
        public const string SerialNo = "Serial no";
        public const string PortConnection = "Port/Connection";
        public const string Exercises = "Exercises";
    }
}
