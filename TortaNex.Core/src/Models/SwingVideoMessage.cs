/*
 * A "swingVideo" message that points to a swing video by file path. FilePath is an empty string
 * until it is set.
 */
using System;

namespace TortaNex.Core.Models
{
    public class SwingVideoMessage : TypedMessage
    {
        public override string Type { get; set; } = "swingVideo";
        public string FilePath { get; set; } = "";

        public SwingVideoMessage()
        { }

        public SwingVideoMessage(string filePath)
        {
            this.FilePath = filePath;
        }
    }
}
