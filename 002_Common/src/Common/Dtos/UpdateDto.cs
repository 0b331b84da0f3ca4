/*
 * Groups the menu entries listed for one month and year with a total cap count.
 */
using System.Collections.Generic;

namespace Common.Dtos
{
    public class UpdateDto
    {
        public List<CollectionMenuEntryDto> MeuEntries { get; set; }
        public uint Month { get; set; }
        public uint TotalCaps { get; set; }
        public int Year { get; set; }
    }
}
