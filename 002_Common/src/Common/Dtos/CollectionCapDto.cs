/*
 * Carries one cap record: its image data, file name and path, checksum, comment, attribute flags
 * and added time, plus its menu entry as both object and id.
 */
using Common.Enums;
using System;

namespace Common.Dtos
{
    public class CollectionCapDto
    {
        public DateTime AddedDateTime { get; set; }
        public CapAttribute Attribute { get; set; }
        public string CheckSum { get; set; }
        public CollectionMenuEntryDto CollectionMenuEntry { get; set; }
        public string CollectionMenuEntryId { get; set; }
        public string Comment { get; set; }
        public string FileName { get; set; }
        public string ImageEncoded { get; set; }
        public string Path { get; set; }
    }
}
