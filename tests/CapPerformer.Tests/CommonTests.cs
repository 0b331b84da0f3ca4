using System;
using System.Configuration;
using CapPerformer.Properties;
using Common.Dtos;
using Common.Enums;
using Common.Utils;
using Xunit;

namespace CapPerformer.Tests
{
    public class CommonTests
    {
        [Theory]
        [InlineData("Beer_caps-2", true)]
        [InlineData("Piwa zagraniczne", false)]
        public void NameValidator_TakesOnlyLettersDigitsUnderscoreAndHyphenInFolderNames(string name, bool valid)
        {
            Assert.Equal(valid, NameValidator.ValidateDirectoryName(name));
        }

        [Theory]
        [InlineData("zywiec+1.jpg", true)]
        [InlineData("zywiec.gif", false)]
        public void NameValidator_TakesOnlyPhotosWithKnownExtension(string name, bool valid)
        {
            Assert.Equal(valid, name.ValidateFileName());
        }

        [Fact]
        public void ToCamelCase_TurnsEveryAvailableListTypeIntoAViewType()
        {
            var defaultValue = (DefaultSettingValueAttribute)Attribute.GetCustomAttribute(
                typeof(Settings).GetProperty(nameof(Settings.available_list_types)), typeof(DefaultSettingValueAttribute));

            foreach (var listType in defaultValue.Value.Split(','))
            {
                Assert.True(Enum.TryParse(listType.ToCamelCase(), out ViewType _), listType);
            }
        }

        [Fact]
        public void UnifyPath_UsesSlashesAndDropsTheTrailingOne()
        {
            Assert.Equal("Piwa/Polska", CapPathHelper.UnifyPath("Piwa\\Polska\\"));
        }

        [Fact]
        public void CollectionMenuEntryId_RefusesAnIdThatIsNot32CharactersLong()
        {
            var entry = new CollectionMenuEntryDto { Id = new string('a', 32) };

            Assert.Throws<ArgumentException>(() => entry.Id = "short");
            Assert.Equal(new string('a', 32), entry.Id);
        }
    }
}
