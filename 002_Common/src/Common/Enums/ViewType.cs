/*
 * Display modes for a menu entry; Tiles is 0, so it is the default of an unset field.
 */
namespace Common.Enums
{
    public enum ViewType
    {
        Tiles,
        Images,
        Link,
        ImagesInsideParent,
        List,
        None
    }
}
