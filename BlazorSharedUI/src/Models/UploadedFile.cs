/*
 * Tracks one uploaded file: its raw contents, an error message that drives Errored, and an import
 * result whose presence marks it as already uploaded; SizeString renders Size in 1024-based units.
 */
using Api.Client;
using Microsoft.AspNetCore.Components.Forms;
using System;

namespace BlazorSharedUI.Models
{
    public class UploadedFile
    {

        public int PageId { get; set; }

        public string Name { get; set; } = "";

        public string Extension { get; set; } = "";

        public long Size { get; set; }

        /// <summary>
        /// Any non-empty ErrorMessage counts as an error; setting it back to "" or null clears the
        /// flag.
        /// </summary>
        public bool Errored => !string.IsNullOrEmpty(ErrorMessage);

        public string ErrorMessage { get; set; } = "";

        public UploadSource UploadSource { get; set; }

        public byte[] RawDataBytes { get; set; } = new byte[] { };

        public string RawData { get; set; } = "";

        public ImportResultModel? Result { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public IBrowserFile File { get; set; }

        public string SizeString
        {
            get
            {

                long bytes = Size;
                char[] Suffix = { 'k', 'M', 'G', 'T' };
                // i is the power of 1024 that fits bytes: 1536 gives a log ratio of about 1.06, so
                // i = 1, the prefix is 'k' and the result is "1.50 kB"; 500 gives i = 0 and
                // "500.00 B"; 0 skips Log and yields "0.00 B".
                int i = bytes > 0 ? (int)Math.Floor(Math.Log(bytes) / Math.Log(1024)) : 0;

                string prefix = i > 0 ? Suffix[i - 1].ToString() : "";
                return $"{(bytes / Math.Pow(1024, i)).ToString("n2")} {prefix}B";
                
            }
        }

        public bool IsAlreadyUploaded
        {
            get => Result != null;
        }

        public bool IsImported { get; set; }



    }



    public enum UploadSource
    {
        UserFile,
        AccufitDB
    }

}
