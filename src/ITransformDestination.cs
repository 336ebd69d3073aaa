/// <summary>
/// Exposes a settable destination held as a TransformStruct.
/// </summary>
public interface ITransformDestination
{
    TransformStruct Destination { get; set; }
}
