/// <summary>
/// Marks whether a WarningDither sits on an Image or an Outline.
/// </summary>
public enum DitherType
{
    Image,
    Outline
}
