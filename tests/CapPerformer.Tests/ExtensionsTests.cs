using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CapPerformer.Extensions;
using CapPerformer.Models.MainWindow;
using CapPerformer.Models.Settings;
using Xunit;

namespace CapPerformer.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void Sort_PutsThePhotosOfTheFolderInOrderOfFileName()
        {
            var photos = new ObservableCollection<ImageDetailsModel>(new[] { "tyskie.jpg", "Amber.jpg", "zywiec.jpg", "lech.jpg" }
                .Select(name => new ImageDetailsModel { FileName = name }));

            photos.Sort();

            Assert.Equal(new[] { "Amber.jpg", "lech.jpg", "tyskie.jpg", "zywiec.jpg" }, photos.Select(p => p.FileName));
        }

        [Fact]
        public void AddSorted_PutsTheSavedCapInItsPlaceByName()
        {
            var caps = new ObservableCollection<ImageModel> { new ImageModel("amber.jpg", "1"), new ImageModel("zywiec.jpg", "2") };

            caps.AddSorted(new ImageModel("lech.jpg", "3"));

            Assert.Equal(new[] { "amber.jpg", "lech.jpg", "zywiec.jpg" }, caps.Select(c => c.Name));
        }

        [Fact]
        public void TrimEnd_RemovesTheExtensionOfARenamedCap()
        {
            Assert.Equal("zywiec.", "zywiec.png".TrimEnd(new List<string> { "jpg", "png", "bmp" }));
        }
    }
}
