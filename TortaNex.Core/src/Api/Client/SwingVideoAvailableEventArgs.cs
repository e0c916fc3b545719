/*
 * Event data carrying the message that announces an available swing video, set once at
 * construction.
 */
using TortaNex.Core.Models;
using System;

namespace TortaNex.Core.Api.Client;

public class SwingVideoAvailableEventArgs : EventArgs
{
    public SwingVideoAvailableEventArgs(SwingVideoMessage swingVideoMessage)
    {
        SwingVideoMessage = swingVideoMessage;
    }

    public SwingVideoMessage SwingVideoMessage { get; }
}
