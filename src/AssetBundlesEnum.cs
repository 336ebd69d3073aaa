/// <summary>
/// Names the asset bundles the game can refer to, plus None for no bundle.
/// </summary>
[System.Serializable]
public enum AssetBundlesEnum
{
    NarrationsTutorial,
    MissionsVoiceOver,
    CardsArt,
    None
}
