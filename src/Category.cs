/// <summary>
/// Five categories, from Color to Special, used to group values.
/// </summary>
public enum Category
{
    Color,
    Ability,
    Type,
    PrerquisiteColor,
    Special
}
