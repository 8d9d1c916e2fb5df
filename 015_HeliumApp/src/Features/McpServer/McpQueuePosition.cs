/*
 * Three positions; Now is 0 and the default, then Next and Last.
 */
namespace Helium.App.Features.McpServer;

public enum McpQueuePosition
{
    Now,

    Next,

    Last
}
