/// <summary>
/// Kinds of component a color change can target: material, light or TextMeshPro text.
/// </summary>
public enum ChangeColorHelperTargetType
{
    Material,
    Light,
    TextMeshPro
}
