/// <summary>
/// Defines resource categories and one shared Card object per card kind. Game code puts these same
/// static objects into its lists, and Card defines no equality of its own, so list searches and
/// matching compare references. Two WOOD1 entries are therefore one card, while WOOD1 and WOOD2
/// differ even though both are WOOD.
/// </summary>
public enum CardCategory {
    WOOD,
    YARN,
    GEM,
    HERB,
    BLUEPRINT,
    FABRIC,
    PICKAXE
};

public enum PowerUpCard {
    NONE,
    FABRIC,
    PICKAXE
};

public class Card {
    public string imageName;

    public CardCategory category;

    public PowerUpCard powerUp;

    public Card(string name, CardCategory category, PowerUpCard powerUp = PowerUpCard.NONE) {
        this.imageName = name;
        this.category = category;
        this.powerUp = powerUp;
    }
    static public Card WOOD1 = new Card("WOOD1", CardCategory.WOOD);

    static public Card WOOD2 = new Card("WOOD2", CardCategory.WOOD);

    static public Card WOOD3 = new Card("WOOD3", CardCategory.WOOD);

    static public Card YARN1 = new Card("YARN1", CardCategory.YARN);

    static public Card GEM1 = new Card("GEM1", CardCategory.GEM);
    
    static public Card GEM2 = new Card("GEM2", CardCategory.GEM);
    
    static public Card GEM3 = new Card("GEM3", CardCategory.GEM);

    static public Card HERB1 = new Card("HERB1", CardCategory.HERB);

    static public Card HERB2 = new Card("HERB2", CardCategory.HERB);

    static public Card BLUEPRINT = new Card("BLUEPRINT", CardCategory.BLUEPRINT);

    static public Card FABRIC = new Card("FABRIC", CardCategory.FABRIC);

    static public Card PICKAXE = new Card("PICKAXE", CardCategory.PICKAXE);

    /// <summary>
    /// Maps a category back to its shared card only for FABRIC and PICKAXE, the crafted categories;
    /// any other category logs an error and returns null.
    /// </summary>
    static internal Card GetCardFromCardCategory(CardCategory category)
    {
        switch(category) {
            case CardCategory.FABRIC:
                return Card.FABRIC;
            case CardCategory.PICKAXE :
                return Card.PICKAXE;
            default :
                UnityEngine.Debug.LogError("GetCardFromString, not found "+category.ToString());
                return null;
        }
    }
}
