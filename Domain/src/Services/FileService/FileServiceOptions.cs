/*
 * Holds the container name or local folder that the file services store into.
 */
namespace Domain.Services.FileService
{
    public class FileServiceOptions
    {
        public string Path { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
    }
}
