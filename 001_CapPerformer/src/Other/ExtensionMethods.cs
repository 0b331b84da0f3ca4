using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CapPerformer.Exceptions;
using CapPerformer.Models.Settings;
using CapPerformer.Properties;
using Common.Utils;
using Newtonsoft.Json;

namespace CapPerformer.Other
{
    public static class ExtensionMethods
    {
        private static readonly object FileLock = new object();

        /// <summary>Writes the object to the file as JSON, making its folder when there is none.</summary>
        public static void Serialize<T>(this T model, string jsonPath)
        {
            var json = JsonConvert.SerializeObject(model, Formatting.Indented);
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(jsonPath)));
                File.WriteAllText(jsonPath, json);
            }
        }

        /// <summary>Replaces the model by the one that the JSON file holds; a missing file leaves it as it is.</summary>
        public static void Deserialize<T>(ref T model, string jsonPath)
        {
            string json;
            lock (FileLock)
            {
                if (!File.Exists(jsonPath)) return;
                json = File.ReadAllText(jsonPath);
            }

            model = JsonConvert.DeserializeObject<T>(json);
        }

        public static string CreateMd5(this FileInfo file)
        {
            using (var md5 = MD5.Create())
            using (var stream = file.OpenRead())
            {
                return string.Concat(md5.ComputeHash(stream).Select(b => b.ToString("x2")));
            }
        }

        public static string PathToBase64(this string path) => Convert.ToBase64String(File.ReadAllBytes(path));

        /// <summary>
        /// Reads the catalog of the folder from its meta-file, or makes a new one (new id, the first list type)
        /// when there is none. With validateName, a catalog below the root (level above 0) whose folder name
        /// NameValidator refuses throws <see cref="WrongNameException"/>.
        /// </summary>
        public static CatalogModel LoadCatalogModel(this DirectoryInfo directory, bool validateName = false, uint level = 0)
        {
            if (validateName && level > 0 && !NameValidator.ValidateDirectoryName(directory.Name))
            {
                throw new WrongNameException(directory.FullName);
            }

            var model = new CatalogModel();
            Deserialize(ref model, Path.Combine(directory.FullName, Settings.Default.name_of_meta_file_in_every_catalog));

            var root = Path.GetFullPath(Settings.Default.default_folder_with_collection).TrimEnd('\\', '/');
            var fullPath = directory.FullName.TrimEnd('\\', '/');
            model.DirName = directory.Name;
            model.DirRelativePath = fullPath.Length > root.Length ? fullPath.Substring(root.Length + 1) : string.Empty;
            model.Id = model.Id?.Length == 32 ? model.Id : Guid.NewGuid().ToString("N");
            model.ListType = model.ListType ?? Settings.Default.available_list_types.Split(',').First();
            return model;
        }

        /// <summary>
        /// Rewrites the meta-file of every catalog from the folder down from the disk: new photos are added with
        /// their checksum, vanished ones leave, what was edited stays, and the caps are counted.
        /// </summary>
        public static void RefreshDataRecursively(this string path) => RefreshCatalog(new DirectoryInfo(path), 0);

        private static uint RefreshCatalog(DirectoryInfo directory, uint level)
        {
            var catalog = directory.LoadCatalogModel(true, level);
            var extensions = Settings.Default.available_extensions.Split(',');
            var caps = new ObservableCollection<ImageModel>();

            foreach (var photo in directory.GetFiles().Where(f => extensions.Contains(f.Extension.TrimStart('.').ToLower())).OrderBy(f => f.Name))
            {
                if (!NameValidator.ValidateFileName(photo.Name))
                {
                    throw new WrongNameException(photo.FullName);
                }

                caps.Add(catalog.CapsInFolder.FirstOrDefault(c => c.Name == photo.Name) ?? new ImageModel(photo.Name, photo.CreateMd5()));
            }

            catalog.CapsInFolder = caps;
            catalog.NumberInFolder = (uint)caps.Count;
            catalog.NumberTotal = catalog.NumberInFolder
                + (uint)directory.GetDirectories().Sum(d => RefreshCatalog(d, level + 1));
            catalog.Serialize(Path.Combine(directory.FullName, Settings.Default.name_of_meta_file_in_every_catalog));
            return catalog.NumberTotal;
        }
    }
}
