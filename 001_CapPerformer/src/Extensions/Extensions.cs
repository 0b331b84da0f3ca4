using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Emgu.CV;
using Emgu.CV.Structure;

namespace CapPerformer.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>Puts the items in order where they stand, so that the views follow each move.</summary>
        public static void Sort<T>(this ObservableCollection<T> collection) where T : IComparable<T>
        {
            var sorted = collection.OrderBy(x => x).ToList();
            for (var i = 0; i < sorted.Count; i++)
            {
                collection.Move(collection.IndexOf(sorted[i]), i);
            }
        }

        /// <summary>Adds the item before the first one that follows it.</summary>
        public static void AddSorted<T>(this ObservableCollection<T> collection, T item) where T : IComparable<T>
        {
            var index = 0;
            while (index < collection.Count && collection[index].CompareTo(item) <= 0) index++;
            collection.Insert(index, item);
        }

        public static void Replace<T>(this ObservableCollection<T> collection, T oldItem, T newItem)
        {
            collection[collection.IndexOf(oldItem)] = newItem;
        }
    }

    public static class StringExtensions
    {
        /// <summary>Removes from the end of the text the first of the endings that it has.</summary>
        public static string TrimEnd(this string text, List<string> endings)
        {
            var ending = endings.FirstOrDefault(e => text.EndsWith(e, StringComparison.OrdinalIgnoreCase));
            return ending == null ? text : text.Substring(0, text.Length - ending.Length);
        }
    }

    public static class ImageExtensions
    {
        public static ImageSource ToBitmapSource(this Image<Bgr, byte> image)
        {
            using (var stream = new MemoryStream(image.ToJpegData()))
            {
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
