using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CapPerformer.Services;
using CapPerformer.ViewModels.Common;
using Common.Dtos;
using Common.Enums;
using Xunit;

namespace CapPerformer.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void SettingsProvider_KeepsTheAttributesAndTheScanExtensionAcrossInstances()
        {
            var first = new SettingsProvider();
            var saved = (first.AdditionalAttribute1, first.AdditionalAttribute2, first.DefaultScanExtension);
            try
            {
                first.AdditionalAttribute1 = "Kolor";
                first.AdditionalAttribute2 = "Kraj";
                first.DefaultScanExtension = "png";

                var second = new SettingsProvider();

                Assert.Equal(("Kolor", "Kraj", "png"), (second.AdditionalAttribute1, second.AdditionalAttribute2, second.DefaultScanExtension));
            }
            finally
            {
                first.AdditionalAttribute1 = saved.AdditionalAttribute1;
                first.AdditionalAttribute2 = saved.AdditionalAttribute2;
                first.DefaultScanExtension = saved.DefaultScanExtension;
            }
        }

        [Fact]
        public void GetDifference_DropsCapsThatAreTheSameOnBothSides_AndKeepsTheWebsiteOnlyOnesToDelete()
        {
            CollectionCapDto Cap(string path, string fileName, string checkSum) => new CollectionCapDto
            {
                Path = path, FileName = fileName, CheckSum = checkSum, Attribute = CapAttribute.IsCork, Comment = "napis",
                CollectionMenuEntryId = new string('c', 32)
            };
            var onWebsite = Cap("Piwa/Polska", "zywiec.jpg", "0123");
            var onlyOnWebsite = Cap("Piwa/Polska", "tyskie.jpg", "4567");
            var onComputer = Cap("Piwa\\Polska", "zywiec.jpg", "0123");

            var (toDelete, toSend) = new ComputerStorageService().GetDifference(new[] { onWebsite, onlyOnWebsite }, new List<CollectionCapDto> { onComputer });

            Assert.Equal(new[] { onlyOnWebsite }, toDelete);
            Assert.Empty(toSend);
        }

        [Fact]
        public async Task BottomStatusInformation_ShowsTheMessageInTheLevelsColours_AndClearsItAfterTheTimeGiven()
        {
            var status = new BottomStatusInformation();

            status.Error("Błąd", 100);
            var shown = (status.Message, status.BackgroundColor, status.TextColor);
            for (var i = 0; i < 50 && status.Message != string.Empty; i++) await Task.Delay(100);

            Assert.Equal(("Błąd", "red", "White"), shown);
            Assert.Equal((string.Empty, "Transparent", "Black"), (status.Message, status.BackgroundColor, status.TextColor));
        }

        [Fact]
        public async Task BottomStatusInformation_KeepsAMessageWithoutTime_AndStopsThePreviousOnesTimer()
        {
            var status = new BottomStatusInformation();

            status.Error("Błąd", 100);
            status.Ok("Gotowe", null);
            await Task.Delay(500);

            Assert.Equal(("Gotowe", "#B4FFA0"), (status.Message, status.BackgroundColor));
        }
    }
}
