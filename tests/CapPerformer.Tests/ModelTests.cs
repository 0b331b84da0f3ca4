using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using CapPerformer.Models.Common;
using CapPerformer.Models.Settings;
using CapPerformer.Other;
using Xunit;

namespace CapPerformer.Tests
{
    public class ModelTests
    {
        private static List<CustomPropertyChangedEventArgs> Listen(CatalogModel catalog)
        {
            var raised = new List<CustomPropertyChangedEventArgs>();
            catalog.PropertyChanged += (sender, e) => raised.Add((CustomPropertyChangedEventArgs)e);
            return raised;
        }

        [Fact]
        public void CatalogEdit_IsRaisedForTheMetaFile_AndAComputedChangeIsMarkedCalculated()
        {
            var catalog = new CatalogModel();
            var raised = Listen(catalog);

            catalog.DisplayName = "Polska";
            catalog.DisplayName = "Polska";
            catalog.NumberTotal = 3;

            Assert.Collection(raised,
                e => Assert.Equal((nameof(CatalogModel.DisplayName), false), (e.PropertyName, e.IsCalculated)),
                e => Assert.Equal((nameof(CatalogModel.NumberTotal), true), (e.PropertyName, e.IsCalculated)));
        }

        [Fact]
        public void CapChange_ReachesItsCatalog_UntilTheCapLeavesIt()
        {
            var cap = new ImageModel("zywiec.jpg", "0123");
            var catalog = new CatalogModel { CapsInFolder = new ObservableCollection<ImageModel> { cap } };
            var raised = Listen(catalog);

            cap.IsCork = true;
            catalog.CapsInFolder.Remove(cap);
            cap.Comment = "after removal";

            Assert.Equal(2, raised.Count);
            Assert.All(raised, e => Assert.Equal((nameof(CatalogModel.CapsInFolder), false), (e.PropertyName, e.IsCalculated)));
        }

        [Fact]
        public void MetaFile_WrittenAndReadBack_KeepsTheCatalogAndItsCaps()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "info.cpi");
            var catalog = new CatalogModel
            {
                Id = new string('c', 32), DirName = "Polska", DirRelativePath = "Piwa\\Polska", DisplayName = "Polskie",
                ListType = "tiles", Flag = "pl", Comment = "Browary", NumberInFolder = 1, NumberTotal = 4
            };
            catalog.CapsInFolder.Add(new ImageModel("zywiec.jpg", "0123") { IsCork = true, IsLargerThanNormal = true, Comment = "napis" });

            catalog.Serialize(path);
            var read = new CatalogModel();
            ExtensionMethods.Deserialize(ref read, path);
            var raised = Listen(read);
            read.CapsInFolder[0].IsUnbottled = true;

            Assert.Equal((catalog.Id, catalog.DirName, catalog.DirRelativePath, catalog.DisplayName, catalog.ListType, catalog.Flag, catalog.Comment, 1u, 4u),
                (read.Id, read.DirName, read.DirRelativePath, read.DisplayName, read.ListType, read.Flag, read.Comment, read.NumberInFolder, read.NumberTotal));
            var cap = Assert.Single(read.CapsInFolder);
            Assert.Equal(("zywiec.jpg", "0123", true, true, "napis"), (cap.Name, cap.ControlSum, cap.IsCork, cap.IsLargerThanNormal, cap.Comment));
            Assert.Single(raised);
        }

        [Fact]
        public void Deserialize_FromAMissingMetaFile_LeavesTheModelAsItIs()
        {
            var catalog = new CatalogModel { DisplayName = "Polska" };
            var model = catalog;

            ExtensionMethods.Deserialize(ref model, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

            Assert.Same(catalog, model);
        }

        [Fact]
        public void SelectedCatalogsCollection_TellsWhichIndexChanged()
        {
            var selected = new SelectedCatalogsCollection<CatalogModel> { null, null, null };
            var catalog = new CatalogModel();
            SelectedCatalogChangedEventArgs changed = null;
            selected.CollectionChanged += (sender, e) => changed = e;

            selected[2] = catalog;

            Assert.Equal((2, (object)catalog), (changed.IndexOfChanged, changed.NewValue));
        }
    }
}
