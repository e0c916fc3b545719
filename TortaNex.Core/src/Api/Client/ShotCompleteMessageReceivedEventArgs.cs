/*
 * Event data carrying one shot-complete message, fixed at construction and read-only afterwards.
 */
using System;
using TortaNex.Core.Models;

namespace TortaNex.Core.Api.Client;

public class ShotCompleteMessageReceivedEventArgs : EventArgs
{
    public ShotCompleteMessageReceivedEventArgs(ShotCompleteMessage shotCompleteMessage)
    {
        ShotCompleteMessage = shotCompleteMessage;
    }

    public ShotCompleteMessage ShotCompleteMessage { get; }
}
