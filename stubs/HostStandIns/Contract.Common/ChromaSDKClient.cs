// Stand-in for the lighting SDK service's client: it answers with the names of the apps that
// drive the lighting through the SDK, which whoever plays the system sets.
using System;
using System.Collections.Generic;

namespace Contract.Common
{
    public class ChromaSDKClient : IDisposable
    {
        /// <summary>
        /// Names of the apps that currently drive the lighting through the SDK.
        /// </summary>
        public static List<string> RunningApps { get; } = new List<string>();

        public List<string> GetRunningChromaApps()
        {
            return new List<string>(RunningApps);
        }

        public void Dispose()
        {
        }
    }
}
