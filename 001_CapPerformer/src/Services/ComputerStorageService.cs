/*
 * Scans the collection folder on disk into cap records and a tree of catalog menu entries, and
 * compares those records with the ones the website holds. GetAllCaps refreshes the on-disk data
 * and then, on a background task, calls the recursive PrepareListOfCaps. That method walks every
 * subfolder, collects all caps into one flat list and nests the menu entries by parent id.
 * GetDifference takes the website list and this disk list and splits them into caps to delete
 * remotely and caps to upload.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using Common.Dtos;
using Common.Enums;
using Common.Utils;

using CapPerformer.Exceptions;
using CapPerformer.Models.Settings;
using CapPerformer.Other;
using CapPerformer.Properties;

namespace CapPerformer.Services
{
    internal class ComputerStorageService
    {
        /// <summary>
        /// Returns the caps of the whole collection plus the root menu entry. The refresh and the
        /// scan run on the same thread-pool task, so the refresh finishes before the scan reads the
        /// folders.
        /// </summary>
        public async Task<Tuple<IEnumerable<CollectionCapDto>, CollectionMenuEntryDto>> GetAllCaps()
        {
            var rootLocation = Settings.Default.default_folder_with_collection;

            return await Task.Run(() =>
            {
                // Update meta-files
                rootLocation.RefreshDataRecursively();             

                return PrepareListOfCaps(rootLocation);
            });
        }

        /// <summary>
        /// Returns a pair: the caps to remove from the website, then the caps to add. A website cap
        /// that fully matches a disk cap is dropped from both lists, one match per disk cap, so
        /// duplicates pair off one to one. Each unmatched disk cap gets its image file attached as
        /// Base64 on the passed object itself, and that object also appears in the add list.
        /// </summary>
        public Tuple<IEnumerable<CollectionCapDto>, IEnumerable<CollectionCapDto>> GetDifference(IEnumerable<CollectionCapDto> websiteCaps, List<CollectionCapDto> computerCaps)
        {
            var removeList = new List<CollectionCapDto>(websiteCaps);
            var addList = new List<CollectionCapDto>(computerCaps);

            foreach (var capComputer in computerCaps)
            {
                // Disk paths use backslashes while website paths are compared with forward
                // slashes, so a disk path a\b matches website a/b. A change in any other field,
                // such as the checksum or comment, makes the cap count as new.
                var index = removeList.FindIndex(x => x.Path == capComputer.Path.Replace('\\', '/')
                                                      && x.FileName == capComputer.FileName
                                                      && x.Attribute == capComputer.Attribute
                                                      && x.CheckSum == capComputer.CheckSum
                                                      && x.Comment == capComputer.Comment
                                                      && x.CollectionMenuEntryId == capComputer.CollectionMenuEntryId);

                if (index >= 0)
                {
                    removeList.RemoveAt(index);
                    addList.Remove(capComputer);
                }
                else
                {
                    var base64Image = Path.Combine(Settings.Default.default_folder_with_collection, capComputer.Path, capComputer.FileName).PathToBase64();
                    capComputer.ImageEncoded = base64Image;
                }
            }

            return new Tuple<IEnumerable<CollectionCapDto>, IEnumerable<CollectionCapDto>>(removeList, addList);
        }

        /// <summary>
        /// Builds the caps and menu entry for one folder at the given depth, then recurses into
        /// each subfolder with level + 1 and links each child entry back through ParentMenuEntryId.
        /// Caps come out root folder first, then each subfolder's caps depth-first.
        /// </summary>
        private Tuple<IEnumerable<CollectionCapDto>, CollectionMenuEntryDto> PrepareListOfCaps(string sDir, uint level = 0)
        {
            var catalogModel = new DirectoryInfo(sDir).LoadCatalogModel(true, level);

            var catalogsModel = new CollectionMenuEntryDto();
            var listCaps = new List<CollectionCapDto>();

            // The root entry at level 0 gets a fixed display name, an empty name, comment and
            // attributes, and a null parent instead of values from its catalog data.
            if (level == 0)
            {
                catalogsModel.Id = catalogModel.Id;
                catalogsModel.ParentMenuEntryId = null;
                catalogsModel.Level = 0;
                catalogsModel.Name = string.Empty;
                catalogsModel.DisplayName = "Start";
                catalogsModel.NumberOfCaps = catalogModel.NumberTotal;
                catalogsModel.Flag = null;
                // The list type is camel-cased and must name a ViewType member, otherwise
                // Enum.Parse throws and the whole scan fails.
                catalogsModel.ViewType = (ViewType) Enum.Parse(typeof(ViewType), catalogModel.ListType.ToCamelCase());
                catalogsModel.Comment = string.Empty;
                catalogsModel.AdditionalAttribute1 = string.Empty;
                catalogsModel.AdditionalAttribute2 = string.Empty;
            }
            else
            {
                catalogsModel.Id = catalogModel.Id;
                catalogsModel.Level = level;
                catalogsModel.Name = catalogModel.DirName;
                catalogsModel.DisplayName = catalogModel.DisplayName;
                catalogsModel.NumberOfCaps = catalogModel.NumberTotal;
                catalogsModel.Flag = catalogModel.Flag;
                catalogsModel.ViewType = (ViewType) Enum.Parse(typeof(ViewType), catalogModel.ListType.ToCamelCase());
                catalogsModel.Comment = catalogModel.Comment ?? string.Empty;
                catalogsModel.AdditionalAttribute1 = catalogModel.AdditionalAttribute1 ?? string.Empty;
                catalogsModel.AdditionalAttribute2 = catalogModel.AdditionalAttribute2 ?? string.Empty;
            }


            catalogsModel.ChildMenuEntries = new List<CollectionMenuEntryDto>();

            foreach (var fileCap in catalogModel.CapsInFolder)
            {
                // One badly named file aborts the whole scan, and the exception carries the file's
                // full path.
                if (fileCap.Name.ValidateFileName() == false)
                {
                    throw new WrongNameException(Path.Combine(sDir, fileCap.Name));
                }

                var cap = new CollectionCapDto
                {
                    Path = catalogModel.DirRelativePath,
                    FileName = fileCap.Name,
                    CheckSum = fileCap.ControlSum,
                    Comment = fileCap.Comment,

                    CollectionMenuEntryId = catalogModel.Id
                };

                // Each true flag on the file is OR-ed into Attribute, so a cork that is also
                // larger than normal carries both bits.
                cap.Attribute |= fileCap.IsCork ? CapAttribute.IsCork : 0;
                cap.Attribute |= fileCap.IsUnbottled ? CapAttribute.IsUnbottled : 0;
                cap.Attribute |= fileCap.IsLargerThanNormal ? CapAttribute.IsLargerThanNormal : 0;

                listCaps.Add(cap);
            }

            foreach (var directoryChild in Directory.GetDirectories(sDir))
            {
                // Folders may nest five levels below the root: a folder at level 5 that still has
                // a subfolder makes level + 1 equal 6 and throws.
                if (level + 1 > 5)
                {
                    throw new TooManyNestedFoldersMoveOrDeleteException();
                }

                var (caps, dtosCatalog) = PrepareListOfCaps(directoryChild, level + 1);
                listCaps.AddRange(caps);

                dtosCatalog.ParentMenuEntryId = catalogsModel.Id;
                catalogsModel.ChildMenuEntries.Add(dtosCatalog);
            }

            return new Tuple<IEnumerable<CollectionCapDto>, CollectionMenuEntryDto>(listCaps, catalogsModel);
        }
    }
}
