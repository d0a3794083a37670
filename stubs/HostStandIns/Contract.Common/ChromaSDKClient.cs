// Stand-in for the lighting SDK service's client. No app drives the lighting through the SDK
// beside the stand-in host, so the list of running apps is empty.
using System;
using System.Collections.Generic;

namespace Contract.Common
{
    public class ChromaSDKClient : IDisposable
    {
        /// <summary>
        /// Names of the apps that currently drive the lighting through the SDK.
        /// </summary>
        public List<string> GetRunningChromaApps()
        {
            return new List<string>();
        }

        public void Dispose()
        {
        }
    }
}
