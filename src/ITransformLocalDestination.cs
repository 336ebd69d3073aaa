/// <summary>
/// Exposes a settable destination held as a TransformLocalStruct.
/// </summary>
public interface ITransformLocalDestination
{
    TransformLocalStruct Destination { get; set; }
}
