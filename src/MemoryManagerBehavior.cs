/*
 * Runs a memory-matching game in which matched pairs feed an inventory, blueprints unlock recipes,
 * and crafting adds cards to the draw pool. Start fills the cards list to nbRows × nbColumns
 * through CreateCards and AddNewCards, then deals it at random onto new tiles. Tile clicks arrive
 * in ChangeStateEventTile, which keeps up to nbMatchedMax tiles face up and calls MatchTiles when
 * they hold the same card. Once nbFoundMax tiles are found, ClearFoundTiles drops their cards and
 * deals replacements. resourcesDiscovered is the shared draw pool: BASIC entries stay after a
 * draw, CRAFTABLE ones are removed, and UnlockNewRecipe and Craft add to it.
 */
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// AddNewCards keeps BASIC entries after a draw and removes drawn CRAFTABLE ones; UpdatePoolPopup
/// shows the two kinds in separate grids.
/// </summary>
public enum PoolParameter {
    /*Numerous and unlimited*/
    BASIC,

    /*Might not be deleted if the ressource was not discoevred*/
    CRAFTABLE
};

/// <summary>
/// One entry of the draw pool; the same Card may sit in several entries, and since draws pick an
/// entry uniformly, each extra entry raises that card's odds.
/// </summary>
[System.Serializable] 
public class CardPoolElement {
   public Card element;
   public PoolParameter parameter;
   public CardPoolElement(Card element, PoolParameter parameter) {
       this.element = element;
       this.parameter = parameter;
   }
}

public class MemoryManagerBehavior : MonoBehaviour
{
    public GridLayoutGroup tGrid;

    public ResourceTileBehavior tFullCard;

    public GridLayoutGroup gridInventory;

    public GridLayoutGroup gridCrafting;

    public InventoryElementBehavior inventoryElementPrefab;

    public CraftingElementBehavior craftingElementPrefab;

    public GridLayoutGroup gridPoolIllimited;

    public GridLayoutGroup gridPoolLimited;

    public MatchedResourceTileBehavior poolTilePrefab;
    
    public int nbRows = 5;

    public int nbColumns = 5;
    /// <summary>
    /// Used twice: AddNewCards adds pairs until at least this many cards in the list form pairs,
    /// and MatchTiles refills the board once this many tiles are found, so with two tiles per match
    /// the default 10 means five matches.
    /// </summary>
    public int nbFoundMax = 10;

    public int nbMatchedMax= 2;

    /// <summary>
    /// Kept equal to matchedTiles.Count by every method that changes that list.
    /// </summary>
    public int indexMatchedTiles = 0;

    public List<ResourceTileBehavior> matchedTiles;
    
    public int indexFoundTiles = 0;

    public List<ResourceTileBehavior> foundTiles;

    public List<Card> cards;

    public List<CardPoolElement> resourcesDiscovered = new List<CardPoolElement>{
        new CardPoolElement(Card.WOOD1, PoolParameter.BASIC), 
        new CardPoolElement(Card.WOOD2, PoolParameter.BASIC), 
        new CardPoolElement(Card.WOOD3, PoolParameter.BASIC), 
        new CardPoolElement(Card.YARN1, PoolParameter.BASIC),
        new CardPoolElement(Card.GEM1, PoolParameter.BASIC),
        new CardPoolElement(Card.GEM2, PoolParameter.BASIC),
        new CardPoolElement(Card.GEM3, PoolParameter.BASIC), 
        new CardPoolElement(Card.HERB1, PoolParameter.BASIC), 
        new CardPoolElement(Card.HERB2, PoolParameter.BASIC)
    };

    /// <summary>
    /// Counts per category, so matches of WOOD1, WOOD2 and WOOD3 all add to WOOD; a key exists only
    /// after that category's first match.
    /// </summary>
    public Dictionary<CardCategory, int> inventory;

    public Dictionary<CardCategory, InventoryElementBehavior> inventoryElements;

    public List<Card> elementToDiscover = new List<Card> {
        Card.FABRIC,
        Card.PICKAXE
    };

    public Dictionary<CardCategory, Dictionary<CardCategory, int>> resourceToCraft = new Dictionary<CardCategory, Dictionary<CardCategory, int>> {
        {CardCategory.FABRIC, new Dictionary<CardCategory, int> {
            {CardCategory.YARN, 2}
            }
        },
        {CardCategory.PICKAXE, new Dictionary<CardCategory, int> {
            {CardCategory.WOOD, 3},
            {CardCategory.GEM, 3}
            }
        }
    };


    [SerializeField]
    private bool unlockRecipe;

    // Start is called before the first frame update
    void Start()
    {
        // Created before any tile exists, because clicks and matches write to these collections.
        foundTiles = new List<ResourceTileBehavior>();
        matchedTiles = new List<ResourceTileBehavior>();
        inventory = new Dictionary<CardCategory, int>();
        inventoryElements = new Dictionary<CardCategory, InventoryElementBehavior>();
        

        tGrid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        tGrid.constraintCount = nbColumns;
       
        CreateCards();
        // Dealing removes from this copy, so cards keeps the full set while each card goes to
        // exactly one tile.
        List<Card> tmp = new List<Card>(cards);
       
       Transform goGrid = tGrid.transform;
        for(int i = 0; i < nbColumns * nbRows; ++i) {
            ResourceTileBehavior tile = Instantiate(tFullCard);
            tile.sTileState = TILE_STATE.HIDDEN;
            // The integer Random.Range excludes its upper bound; tmp holds at least nbColumns ×
            // nbRows cards because AddNewCards tops cards up to that count.
            int index = Random.Range(0, tmp.Count);
            
            tile.mCard = tmp[index];
            tmp.RemoveAt(index);
            tile.Initialize();
            tile.transform.SetParent(goGrid, false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Traced with the defaults: YARN1 and BLUEPRINT each pair up (nbPair 4), and FABRIC is left
    /// alone with no pool entry. Three random BASIC pairs then bring nbPair to 10 and the list to
    /// 11, and fourteen single draws fill it to 25.
    /// </summary>
    void CreateCards() {
        this.cards = new List<Card>(9); 
        cards.Add(Card.YARN1);
        cards.Add(Card.YARN1);
        cards.Add(Card.BLUEPRINT);
        cards.Add(Card.BLUEPRINT);
        cards.Add(Card.FABRIC);

        AddNewCards();
    }

    /// <summary>
    /// Returns the cards added this turn after appending them to cards. Paired cards are first
    /// counted by identity; for example, three WOOD1 count as one pair (nbPair 2) with one WOOD1
    /// left over. Pairs are then added until nbPair reaches nbFoundMax, preferring to complete a
    /// left-over card the pool still holds. Finally, single cards are drawn until the list reaches
    /// nbColumns × nbRows.
    /// </summary>
    List<Card> AddNewCards() {
        List<Card> newCardsForThisTurn = new List<Card>();

        List<Card> leftCards = new List<Card>();
       
        //how many perfect pair of card are on the grid
        int nbPair = 0;
        //What solo card are on the grid
        foreach(var card in cards) {
            if(leftCards.Contains(card)) {
                nbPair += 2;
                leftCards.Remove(card);
            }else{
                leftCards.Add(card);
            }
        }
        

        if(nbPair < this.nbFoundMax) {
            List<Card> pairAvailable = new List<Card>();
            //Create a new list from the solo cards of the card poool that are also available in the global pool
            foreach(Card item in leftCards) {
                // Only solo cards still in the draw pool can be completed.
                if(this.resourcesDiscovered.Exists(x => x.element == item)) {
                    pairAvailable.Add(item);
                }
            }
            while(nbPair < this.nbFoundMax) {
                //If there is any matching cards available, add a pair
                if(pairAvailable.Count > 0 ) {
                    // Its partner is already in cards, so only one copy is added below, yet nbPair
                    // still rises by 2.
                    Card itemCard = pairAvailable[Random.Range(0, pairAvailable.Count)];
                    pairAvailable.Remove(itemCard);
                    CardPoolElement item = this.resourcesDiscovered.Find(x => x.element == itemCard);
                    if(item == null) {
                        Debug.LogError("An error occured. Element on the matching set is not in the list anymore. Adding it as a Craftable element");
                        item = new CardPoolElement(itemCard, PoolParameter.CRAFTABLE); 

                    }
                    //instantiate a new Pair
                    newCardsForThisTurn.Add(itemCard);
                    Debug.Log("Adding a forced pair for "+itemCard.imageName);
                    if(item.parameter == PoolParameter.CRAFTABLE) {
                        this.resourcesDiscovered.Remove(item);
                    }
                    nbPair += 2;
                }else{
                    //Add it from the resource pool
                    CardPoolElement item = this.resourcesDiscovered[Random.Range(0, resourcesDiscovered.Count)];
                    // A CRAFTABLE pair must consume two entries of the same card, which is why
                    // UnlockNewRecipe adds two BLUEPRINT entries; with only one entry, the loop
                    // draws again without counting a pair.
                    if(item.parameter == PoolParameter.CRAFTABLE) {
                        //Duplicates
                        List<CardPoolElement> dupeItem = this.resourcesDiscovered.FindAll(x => x.element == item.element);
                        if(dupeItem.Count == 1) {
                            continue;
                        }
                        this.resourcesDiscovered.Remove(dupeItem[0]);
                        this.resourcesDiscovered.Remove(dupeItem[1]);
                    }

                    //instantiate a new Pair
                    newCardsForThisTurn.Add(item.element);
                    newCardsForThisTurn.Add(item.element);
                    Debug.Log("Adding a forced pair for "+item.element.imageName);
                    nbPair += 2;
                }
            }
        }
        //If there is not enough card for fitting the grid, we add some!
        for(int i = (cards.Count + newCardsForThisTurn.Count); i < (nbColumns * nbRows) ; ++i) {
            // Single draws may land unpaired; they only fill the board, counting both kept and
            // newly added cards.
            CardPoolElement item = this.resourcesDiscovered[Random.Range(0, resourcesDiscovered.Count)];
            newCardsForThisTurn.Add(item.element);
            if(item.parameter == PoolParameter.CRAFTABLE) {
                this.resourcesDiscovered.Remove(item);
            }
        }
        Debug.Log("New cards added : "+newCardsForThisTurn.Count);
        cards.AddRange(newCardsForThisTurn);
        return newCardsForThisTurn;
    }
    


    /// <summary>
    /// The first match of a category creates its slot, with a category-specific button action and a
    /// zero count, before the shared increment; UpdateInventory needs both dictionary keys to
    /// exist.
    /// </summary>
    public void AddAMatchToInventory(CardCategory cardCategory) {
        int oldNumber = 0;
        if(!inventory.TryGetValue(cardCategory, out oldNumber)) {
            //Instantiate a new Inventory Element
            inventoryElements[cardCategory] = Instantiate(inventoryElementPrefab);
            inventoryElements[cardCategory].Initialize(cardCategory.ToString(), GetSpecialActionResource(cardCategory));
            
            inventoryElements[cardCategory].transform.SetParent(gridInventory.transform, false);
            inventory[cardCategory] = 0;
        }
        UpdateInventory(cardCategory, 1);
    }

    /// <summary>
    /// Both dictionaries must already hold the key, or the indexers throw.
    /// </summary>
    void UpdateInventory(CardCategory card, int deltaInventory) {
        inventory[card] += deltaInventory;
        inventoryElements[card].UpdateNumber(inventory[card].ToString());
    }

    /// <summary>
    /// The returned action reads inventory when clicked, not when created: BLUEPRINT unlocks a
    /// recipe, FABRIC only logs while its count is above zero, and every other category does
    /// nothing.
    /// </summary>
    System.Action<InventoryElementBehavior> GetSpecialActionResource(CardCategory cardCategory) {
        switch(cardCategory) {
            case CardCategory.BLUEPRINT :
                return (InventoryElementBehavior i) => {
                    UnlockNewRecipe();
                };
            case CardCategory.FABRIC:
                return (InventoryElementBehavior i) => {
                    if(this.inventory[cardCategory] > 0) {
                        Debug.Log("Use of Fabric");
                    }};
            default :
                return (InventoryElementBehavior i) => {};
        }
    }

    /// <summary>
    /// Called only from a BLUEPRINT slot's button, so the BLUEPRINT key exists. It spends one
    /// blueprint, shows the first recipe still to discover with its costs and a button wired to
    /// Craft, then drops that recipe from the queue.
    /// </summary>
    void UnlockNewRecipe() {
      
        if(this.inventory[CardCategory.BLUEPRINT] < 1) {
            Debug.LogError("You don't have any blueprint left!");
            return;
        }
        
        //Instanciate new CraftingElementBehavior
        if(this.elementToDiscover.Count < 1) {
            Debug.LogError("there is no new recipe to unlock. ");
            return;
        }
        UpdateInventory(CardCategory.BLUEPRINT, -1);
        var card = this.elementToDiscover[0];
        CraftingElementBehavior elem = Instantiate(craftingElementPrefab);
        CraftDelegate cb = new CraftDelegate(Craft);
        Dictionary<CardCategory, int> resources;
        if(!this.resourceToCraft.TryGetValue(card.category, out resources)) {
            Debug.LogError("Didnt found the resource to craft :"+card.category.ToString());
            return;
        }
        elem.Initialize(card.category, resources, cb);
        elem.transform.SetParent(this.gridCrafting.transform, false);
        this.elementToDiscover.RemoveAt(0);
        //adding confection booster Blueprint twice in the pool 
        this.resourcesDiscovered.Add(new CardPoolElement(Card.BLUEPRINT, PoolParameter.CRAFTABLE));
        this.resourcesDiscovered.Add(new CardPoolElement(Card.BLUEPRINT, PoolParameter.CRAFTABLE));
    }

    /// <summary>
    /// Checks every cost before deducting any, so a failed craft changes nothing; for example,
    /// PICKAXE with 4 WOOD and 2 GEM fails on GEM and WOOD stays at 4. A missing category reads as
    /// 0 through TryGetValue. Success adds one CRAFTABLE pool entry of the crafted card, which is
    /// drawn once.
    /// </summary>
    public void Craft(CardCategory elementToCraft) {
        Debug.Log("Want to craft soemthing");
        Dictionary<CardCategory, int> resources;
        if(!this.resourceToCraft.TryGetValue(elementToCraft, out resources)) {
            Debug.LogError("Didnt found the resource to craft :"+elementToCraft.ToString());
            return;
        }
        foreach(var resource in resources) {
            int number = 0;
            inventory.TryGetValue(resource.Key, out number);
            if(number < resource.Value) {
                Debug.LogError("Not enough resource to craft "+elementToCraft.ToString() + " Missing at least: "+resource.Key.ToString());
                return;
            }
        }
        foreach(var resource in resources) {
            UpdateInventory(resource.Key, -resource.Value);
        }
        this.resourcesDiscovered.Add(new CardPoolElement(Card.GetCardFromCardCategory(elementToCraft), PoolParameter.CRAFTABLE));
    }

    /// <summary>
    /// Called only once the face-up tiles hold the same card, so the first tile's category stands
    /// for the match and the inventory gains one per match, not per tile. Reaching nbFoundMax
    /// refills the board in the same frame.
    /// </summary>
    public void MatchTiles() {
        AddAMatchToInventory(this.matchedTiles[0].mCard.category);
        foreach(ResourceTileBehavior elem in this.matchedTiles) {
            elem.EmptyState();
            foundTiles.Add(elem);
            ++indexFoundTiles;
        }
        this.matchedTiles.Clear();
        this.indexMatchedTiles = 0;
        if(indexFoundTiles >= nbFoundMax) {
            ClearFoundTiles();
        }
    }

    /// <summary>
    /// Receives tile clicks sent upward by OnClickEvent. Revealing a hidden tile when nbMatchedMax
    /// are already up flips the oldest back first: with WOOD1 and GEM1 up, a third click hides
    /// WOOD1 and keeps GEM1. Clicking a selected face-up tile hides it again. Other clicks,
    /// including on tiles still waiting to empty after a match, are only logged.
    /// </summary>
    public void ChangeStateEventTile(ResourceTileBehavior elem) {
        if(elem.sTileState == TILE_STATE.HIDDEN) {
            if(indexMatchedTiles == nbMatchedMax) {
                matchedTiles[0].ChangeState();
                matchedTiles.RemoveAt(0);
                indexMatchedTiles--;

            }
            elem.ChangeState();
            indexMatchedTiles++;
            matchedTiles.Add(elem);
            if(indexMatchedTiles == nbMatchedMax) {

                foreach(ResourceTileBehavior matchedTile in this.matchedTiles) {
                    // Cards are compared by reference, so WOOD1 never matches WOOD2; a mismatch
                    // leaves both tiles up until the next click.
                    if(matchedTile.mCard != elem.mCard) {
                        return;
                    }
                }
                MatchTiles();
            }
        }else if(elem.sTileState == TILE_STATE.MATCHED && matchedTiles.Contains(elem)) {
            elem.ChangeState();
            indexMatchedTiles--;
            matchedTiles.Remove(elem);
        }else{
            Debug.Log("Click on tile in state: "+elem.sTileState.ToString()+ " and indexMatchedTiles "+indexMatchedTiles.ToString());
        }
    }
    /// <summary>
    /// Removing by reference drops one occurrence per found tile, and which occurrence does not
    /// matter because equal cards are one object. With the default sizes the list holds 25 cards,
    /// ten are removed, and AddNewCards returns exactly ten, one for each found tile, placed at
    /// random and queued for redisplay.
    /// </summary>
    void ClearFoundTiles() {
        foreach(ResourceTileBehavior elem in foundTiles) {
            cards.Remove(elem.mCard);
        }
        List<Card> tmp = AddNewCards();
        foreach(ResourceTileBehavior elem in foundTiles) {
            int index = Random.Range(0, tmp.Count);
            if(index < 0 || index >= tmp.Count) {
                Debug.LogError("Error on the index="+index.ToString() + " max="+(tmp.Count - 1).ToString());
            }
            
            elem.mCard = tmp[index];
            elem.RefreshMatched();
            tmp.RemoveAt(index);
        }
        foundTiles.Clear();
        indexFoundTiles = 0;
        
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so old children still exist while new ones are
    /// added. Each pool entry gets its own tile, so duplicates such as two BLUEPRINT entries show
    /// twice.
    /// </summary>
    public void UpdatePoolPopup() {
        foreach (Transform child in gridPoolIllimited.transform) {
            GameObject.Destroy(child.gameObject);
        }
         foreach (Transform child in gridPoolLimited.transform) {
            GameObject.Destroy(child.gameObject);
        }

        foreach(CardPoolElement element in this.resourcesDiscovered) {
            
            MatchedResourceTileBehavior elem = Instantiate(poolTilePrefab);
            elem.Initialize(element.element);
            
            //Instanciate it under it's verticallayout group
            switch(element.parameter) {
                case PoolParameter.BASIC:
                    elem.transform.SetParent(gridPoolIllimited.transform, false);
                    break;
                case PoolParameter.CRAFTABLE:
                    elem.transform.SetParent(gridPoolLimited.transform, false);
                    break;
                default:
                    Debug.LogError("Unknown PoolParameter in the pool "+ element.parameter.ToString());
                    break;
            }
        }
    }
}
