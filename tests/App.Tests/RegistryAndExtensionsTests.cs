/*
 * Tests for the registry helpers and for the JSON, XML and URI extensions. The fixture points
 * MONO_REGISTRY_PATH at a temp folder before these tests run. Each registry test calls a helper
 * and then reads back the value it should have written.
 */
using App.Extensions;
using App.Helpers;
using App.Models;
using Core.Helpers;
using Microsoft.Win32;
using System;
using Xunit;

namespace App.Tests
{
    [Collection(TestEnvironment.Name)]
    public class RegistryAndExtensionsTests
    {
        [Fact]
        public void EnablesTls12ForClients()
        {
            OldTlcHelper.SetOldTlc();

            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2\Client"))
            {
                // Turning TLS 1.2 on for clients means a DisabledByDefault value of 0 under the
                // Client key.
                Assert.Equal(0, key.GetValue("DisabledByDefault"));
            }
        }

        [Fact]
        public void RaisesAServicesStartPriority()
        {
            PriorityRunHelper.SetPriority("Resto.Front.Api.School.UpdaterService");

            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Resto.Front.Api.School.UpdaterService"))
            {
                // Raising the start priority is checked through the service key's Group value.
                Assert.Equal("Event Log", key.GetValue("Group"));
            }
        }

        [Fact]
        public void ConvertsJsonXmlAndUris()
        {
            var manifest = new PluginManifest { FileName = "School.dll", ApiVersion = "8" };
            var copy = manifest.ToJson().JsonDeserialize<PluginManifest>();
            Assert.Equal("School.dll", copy.FileName);
            // Null serializes to an empty string instead of the JSON text null.
            Assert.Equal(string.Empty, ((object)null).ToJson());

            var fromXml = "<Manifest><FileName>School.dll</FileName><TypeName>School.Plugin</TypeName></Manifest>".FromXml<PluginManifest>();
            Assert.Equal("School.Plugin", fromXml.TypeName);

            Assert.Equal(new Uri("https://plugin.example/"), new Uri("https://plugin.example/updates/v1?x=1").GetBaseUri());
        }
    }
}
