/*
 * Settings for the client type and two base URLs, both of which default to the local loopback
 * host.
 */
using TortaNex.Core.Models;

namespace TortaNex.Core.Api.Client;

public class ApiClientOptions
{
    public ClientType ClientType { get; set; }
    public string Url { get; set; } = "https://localhost:7201/core";
    public string ApiUrl { get; set; } = "https://localhost:7201/api";
}
