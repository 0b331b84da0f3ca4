using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using CapPerformer.Services;
using CollectorWebsite;
using Common.Dtos;
using Xunit;

namespace CapPerformer.Tests
{
    /// <summary>ConnectWithWebsiteService against the website stand-in, on a free loopback port.</summary>
    public class WebsiteTests : IDisposable
    {
        private readonly Website _website;
        private readonly ConnectWithWebsiteService _service;
        private readonly int _port;

        public WebsiteTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var address = $"http://127.0.0.1:{_port}/";
            listener.Stop();

            _website = new Website(address, "collector", "secret");
            _website.Start();
            _service = new ConnectWithWebsiteService("v1", address);
        }

        public void Dispose() => _website.Stop();

        [Fact]
        public async Task Authenticate_RefusesAWrongPassword_AndAcceptsTheRightOne()
        {
            Assert.False(await _service.Authenticate("collector", "wrong"));
            Assert.True(await _service.Authenticate("collector", "secret"));
        }

        [Fact]
        public async Task SendingTheCollection_AddsUpdatesAndDeletesCaps_AndUpdatesCatalogsAndWebsiteInformation()
        {
            var cap = new CollectionCapDto { Path = "Piwa\\Polska", FileName = "zywiec.jpg", CheckSum = "0123", ImageEncoded = "AAAA" };
            await _service.Authenticate("collector", "secret");

            var added = await _service.SendNewOrUpdatedCap(cap);
            cap.Comment = "napis na rancie";
            var updated = await _service.SendNewOrUpdatedCap(cap);
            var onWebsite = (await _service.GetAllCaps()).Single();
            var deleted = await _service.DeleteCap(onWebsite);
            var left = await _service.GetAllCaps();
            var catalogs = await _service.UpdateCatalogsInformation(new CollectionMenuEntryDto { Id = new string('c', 32), DisplayName = "Start" });
            var information = await _service.UpdateWebsiteInformation(new WebsiteInformationDto { AdditionalAttribute1 = "Kolor" });

            Assert.Equal(("Added", "Updated", "Deleted", "Updated", "Updated"), (added, updated, deleted, catalogs, information));
            Assert.Equal(("Piwa/Polska", "napis na rancie"), (onWebsite.Path, onWebsite.Comment));
            Assert.Empty(left);
            Assert.Equal(("Start", "Kolor"), (_website.Catalogs.DisplayName, _website.Information.AdditionalAttribute1));
            Assert.DoesNotContain(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
                connection => connection.RemoteEndPoint.Port == _port && connection.State == TcpState.Established);
        }

        [Fact]
        public async Task GetAllCaps_WithoutAToken_Throws()
        {
            await Assert.ThrowsAsync<HttpRequestException>(() => _service.GetAllCaps());
        }
    }
}
