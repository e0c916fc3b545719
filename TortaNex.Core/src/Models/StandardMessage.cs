/*
 * A general-purpose message with type, message and command strings. Each constructor stamps it
 * with the current UTC time in Unix milliseconds.
 */
using TortaNex.Core.Interfaces;
using System;

namespace TortaNex.Core.Models
{
    public class StandardMessage : TypedMessage
    {
		public override string Type { get; set; } = "";
        public string Message { get; set; } = "";
        
        public string Command { get; set; } = "";
        public long Time { get; set; }


		//overloaded constructors
        public StandardMessage()
		{
			// Each constructor sets Time itself because the constructors do not chain. An object
			// initializer can still overwrite Time afterward.
			Time = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
		}

        /// <summary>
        /// In this overload Command keeps its default empty string.
        /// </summary>
        public StandardMessage(string type, string message)
        {
			Time = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
            Type = type;
            Message = message;
		}
        public StandardMessage(string type, string message, string command)
        {
			Time = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
            Type = type;
            Message = message;
            Command = command;
		}
	}
}
