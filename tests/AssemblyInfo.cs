using System;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in and the network peers hold process-wide state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSettings
{
    /// <summary>
    /// The master server's address is this machine's for every test.
    /// </summary>
    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("HOCKEY_MASTER_SERVER_IP", "127.0.0.1");
    }
}
