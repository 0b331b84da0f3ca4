/*
 * Describes one node of the collection menu tree, with its parent and child entries, its caps,
 * display data, level, cap count and view type.
 */
using Common.Enums;
using System;
using System.Collections.Generic;


namespace Common.Dtos
{
    public class CollectionMenuEntryDto
    {
        /// <summary>
        /// Backing field for Id; it stays null until a valid id is assigned, because only the
        /// setter checks values.
        /// </summary>
        private string _id;

        public string AdditionalAttribute1 { get; set; }
        public string AdditionalAttribute2 { get; set; }
        /// <summary>
        /// Both lists start empty rather than null, so callers can add caps or children without a
        /// null check.
        /// </summary>
        public List<CollectionCapDto> Caps { get; set; } = new List<CollectionCapDto>();
        public List<CollectionMenuEntryDto> ChildMenuEntries { get; set; } = new List<CollectionMenuEntryDto>();
        public string Comment { get; set; }
        public string DisplayName { get; set; }
        public string Flag { get; set; }

        public string Id
        {
            get => _id;
            set
            {
                // Rejects null, empty and any id whose length is not exactly 32, so an id of 31 or
                // 33 characters throws instead of being stored.
                if (string.IsNullOrEmpty(value) || value.Length != 32)
                {
                    throw new ArgumentException("Catalog id cannot be empty and must be of exactly 32 length");
                }

                _id = value;
            }
        }

        public DateTime LastAddedDateTime { get; set; }
        public uint Level { get; set; }
        public string Name { get; set; }
        public uint NumberOfCaps { get; set; }
        public CollectionMenuEntryDto ParentMenuEntry { get; set; }
        public string ParentMenuEntryId { get; set; }
        public string Url { get; set; }
        public ViewType ViewType { get; set; }
    }
}
