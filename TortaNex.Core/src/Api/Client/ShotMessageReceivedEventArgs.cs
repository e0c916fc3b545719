/*
 * Event data carrying one shot message, set once in the constructor.
 */
using System;
using TortaNex.Core.Models;

namespace TortaNex.Core.Api.Client;

public class ShotMessageReceivedEventArgs : EventArgs
{
    public ShotMessageReceivedEventArgs(ShotMessage shotMessage)
    {
        ShotMessage = shotMessage;
    }

    public ShotMessage ShotMessage { get; }
}
