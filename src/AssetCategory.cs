/// <summary>
/// The asset bundles of the game. The lowercased name is the bundle's file name under
/// StreamingAssets/AssetBundles, and the value indexes GameAssetBundleManager's loaded bundles.
/// </summary>
public enum AssetCategory
{
    UI,
    Data,
    Sounds,
    Fonts,
    Music,
    Messages,
    Portraits,
    TacticsShared,
    Tactics,
    Loots,
    Gangs,
    Assaults,
    Investigations,
    SideQuests,
    InYourFace,
    TextQuests,
    Friends,
    FoodOrders,
    Locations,
    BlackJack,
    SpiritsGame,
    ComputerScene,
    EmmaInterrogation,
    LetterToChildren,
    StoryPlayers,
}
