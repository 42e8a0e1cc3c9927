/*
 * Tests the game's jobs by playing it as a player would. xUnit builds a fresh instance for each
 * test, so the field initializer builds a new scene, and the constructor sends console output,
 * where Debug.Log writes, into a log the test can search, then runs half a second of frames so
 * Start deals the grid. Tests click tiles or press row buttons, run frames after each, and read
 * the screen back as strings: "##" face down, ".." cleared, else the card's name. The last test
 * calls the private AddNewCards directly to check how the pool completes lone cards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's stand-in is one world: tests that share it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the game, played through the scene that example/ builds, then the pool rules
/// that the deals rest on.
/// </summary>
public class JobTests {
    readonly MemoryManagerBehavior manager = GameScene.Build();

    readonly StringWriter log = new StringWriter();

    public JobTests() {
        Console.SetOut(this.log);
        GameScene.Run(0.5f);
    }

    List<ResourceTileBehavior> Tiles => GameScene.Children<ResourceTileBehavior>(this.manager.tGrid);

    /// <summary>
    /// Counts whole pairs for each card: three WOOD1 and two GEM1 give 3/2 + 2/2 = 1 + 1 = 2,
    /// because an odd card left over forms no pair.
    /// </summary>
    static int Pairs(IEnumerable<Card> cards) {
        return cards.GroupBy(card => card).Sum(same => same.Count() / 2);
    }

    static void Click(ResourceTileBehavior tile) {
        tile.OnClickEvent();
        GameScene.Run(0.5f);
    }

    static void Press(Component row) {
        row.GetComponentInChildren<Button>().onClick.Invoke();
        GameScene.Run(0.5f);
    }

    /// <summary>
    /// Adds one blueprint match and presses the blueprint row. That row is index 0 only while
    /// blueprint is the first category added. The press spends the blueprint and unlocks the first
    /// recipe, fabric.
    /// </summary>
    InventoryElementBehavior Unlock() {
        this.manager.AddAMatchToInventory(CardCategory.BLUEPRINT);
        InventoryElementBehavior blueprints = GameScene.Children<InventoryElementBehavior>(this.manager.gridInventory)[0];
        Press(blueprints);
        return blueprints;
    }

    ResourceTileBehavior[] FaceDownPair() {
        // Two face-down tiles with the same card. First throws if no such pair is left; the deal's
        // five pairs leave at least one for each test that calls this.
        return Tiles.Where(tile => GameScene.Shows(tile) == "##").GroupBy(tile => tile.mCard).First(same => same.Count() > 1).Take(2).ToArray();
    }

    [Fact]
    public void DealLaysTwentyFiveCardsFaceDownWithFivePairs() {
        List<Card> cards = Tiles.Select(tile => tile.mCard).ToList();
        Assert.Equal(Enumerable.Repeat("##", 25), Tiles.Select(GameScene.Shows));
        Assert.Equal(this.manager.cards.OrderBy(card => card.imageName), cards.OrderBy(card => card.imageName));
        Assert.True(Pairs(cards) >= 5);
        Assert.True(cards.Count(card => card == Card.YARN1) >= 2 && cards.Count(card => card == Card.BLUEPRINT) >= 2);
        Assert.Single(cards, Card.FABRIC);
        Assert.Equal((GridLayoutGroup.Constraint.FixedColumnCount, 5), (this.manager.tGrid.constraint, this.manager.tGrid.constraintCount));
    }

    [Fact]
    public void RevealTurnsTilesUpAndDownAndTheOldestDownOnAThirdClick() {
        ResourceTileBehavior first = Tiles[0];
        Click(first);
        Assert.Equal(first.mCard.imageName, GameScene.Shows(first));
        Click(first);
        Assert.Equal("##", GameScene.Shows(first));

        // second holds a different card from first, so those two don't match; third differs from
        // second's card and is not first.
        ResourceTileBehavior second = Tiles.First(tile => tile.mCard != first.mCard);
        ResourceTileBehavior third = Tiles.First(tile => tile.mCard != second.mCard && tile != first);
        Click(first);
        Click(second);
        Assert.Empty(this.manager.inventory);
        // Two unmatched tiles are up, so the third click turns the oldest, first, back down while
        // second and third stay up.
        Click(third);
        Assert.Equal(new[] { "##", second.mCard.imageName, third.mCard.imageName }, new[] { first, second, third }.Select(GameScene.Shows));
    }

    [Fact]
    public void MatchFillsTheInventoryAndClearsThePairAfterAFifthOfASecond() {
        ResourceTileBehavior[] pair = FaceDownPair();
        Click(pair[0]);
        pair[1].OnClickEvent();
        // 0.1 s is two frames of 0.05 s, short of the fifth of a second a matched pair waits, so
        // the second tile still shows its face.
        GameScene.Run(0.1f);
        Assert.Equal(pair[1].mCard.imageName, GameScene.Shows(pair[1]));
        // A click while the pair waits to clear changes nothing.
        pair[1].OnClickEvent();
        // 0.3 s more makes 0.4 s in all, past the wait, so both tiles are cleared and the
        // inventory row counts one match.
        GameScene.Run(0.3f);
        Assert.Equal(new[] { "..", ".." }, pair.Select(GameScene.Shows));
        string category = pair[0].mCard.category.ToString();
        Assert.Equal(new[] { $"[{category}] {category} 1" }, GameScene.Rows(this.manager.gridInventory));

        // A cleared tile ignores clicks: indexMatchedTiles stays 0 and the game logs the EMPTY
        // state.
        Click(pair[0]);
        Assert.Equal((0, ".."), (this.manager.indexMatchedTiles, GameScene.Shows(pair[0])));
        Assert.Contains("Click on tile in state: EMPTY", this.log.ToString());
    }

    [Fact]
    public void FiveMatchesRefillTheTenClearedTilesFaceDown() {
        for (int match = 0; match < 5; match++) {
            ResourceTileBehavior[] pair = FaceDownPair();
            Click(pair[0]);
            Click(pair[1]);
        }
        // After the fifth match, all ten cleared tiles are face down again. The tiles hold exactly
        // the manager's card list, and that new list again has at least five pairs.
        Assert.Equal(Enumerable.Repeat("##", 25), Tiles.Select(GameScene.Shows));
        Assert.Equal(this.manager.cards.OrderBy(card => card.imageName), Tiles.Select(tile => tile.mCard).OrderBy(card => card.imageName));
        Assert.True(Pairs(this.manager.cards) >= 5);
    }

    [Fact]
    public void TheFabricRowLogsItsUseAndOtherRowsDoNothing() {
        this.manager.AddAMatchToInventory(CardCategory.FABRIC);
        this.manager.AddAMatchToInventory(CardCategory.WOOD);
        List<InventoryElementBehavior> rows = GameScene.Children<InventoryElementBehavior>(this.manager.gridInventory);
        // Clearing the log after the adds leaves only what the presses write, so the wood row's
        // press must write nothing.
        this.log.GetStringBuilder().Clear();
        Press(rows[1]);
        Assert.Equal("", this.log.ToString());
        Press(rows[0]);
        Assert.Contains("Use of Fabric", this.log.ToString());
    }

    [Fact]
    public void BlueprintsUnlockFabricThenPickaxeThenNothing() {
        this.manager.AddAMatchToInventory(CardCategory.BLUEPRINT);
        this.manager.AddAMatchToInventory(CardCategory.BLUEPRINT);
        // With Unlock's own blueprint there are three; unlocking fabric spends one, leaving 2.
        InventoryElementBehavior blueprints = Unlock();
        Assert.Equal(new[] { "[BLUEPRINT] BLUEPRINT 2" }, GameScene.Rows(this.manager.gridInventory));
        Assert.Equal(new[] { "[FABRIC] [YARN] 2" }, GameScene.Rows(this.manager.gridCrafting));
        Assert.Equal(2, this.manager.resourcesDiscovered.Count(entry => entry.element == Card.BLUEPRINT && entry.parameter == PoolParameter.CRAFTABLE));
        // Unlocking the pickaxe spends another, leaving 1. The next press finds no recipe left and
        // spends nothing, so the count stays 1 and crafting keeps two rows.
        Press(blueprints);
        Assert.Equal("[PICKAXE] [WOOD] 3 [GEM] 3", GameScene.Rows(this.manager.gridCrafting)[1]);

        Press(blueprints);
        Assert.Equal(new[] { "[BLUEPRINT] BLUEPRINT 1" }, GameScene.Rows(this.manager.gridInventory));
        Assert.Equal(2, GameScene.Rows(this.manager.gridCrafting).Count);
        Assert.Contains("there is no new recipe to unlock.", this.log.ToString());
    }

    [Fact]
    public void WithNoBlueprintLeftNothingIsUnlocked() {
        // Unlock adds one blueprint and spends it, so this press finds 0 and unlocks nothing.
        InventoryElementBehavior blueprints = Unlock();
        Press(blueprints);
        Assert.Equal(new[] { "[BLUEPRINT] BLUEPRINT 0" }, GameScene.Rows(this.manager.gridInventory));
        Assert.Single(GameScene.Rows(this.manager.gridCrafting));
        Assert.Contains("You don't have any blueprint left!", this.log.ToString());
    }

    [Fact]
    public void CraftingSpendsTheResourcesAndPutsACraftableCardInThePool() {
        Unlock();
        // The fabric recipe takes two yarn, the two matches added here. The yarn row is index 1
        // because the blueprint row came first.
        this.manager.AddAMatchToInventory(CardCategory.YARN);
        this.manager.AddAMatchToInventory(CardCategory.YARN);
        CraftingElementBehavior fabric = GameScene.Children<CraftingElementBehavior>(this.manager.gridCrafting)[0];
        Press(fabric);
        Assert.Equal("[YARN] YARN 0", GameScene.Rows(this.manager.gridInventory)[1]);
        Assert.Single(this.manager.resourcesDiscovered, entry => entry.element == Card.FABRIC && entry.parameter == PoolParameter.CRAFTABLE);

        // The second press finds no yarn, so nothing is spent and no second fabric entry joins the
        // pool.
        Press(fabric);
        Assert.Equal("[YARN] YARN 0", GameScene.Rows(this.manager.gridInventory)[1]);
        Assert.Single(this.manager.resourcesDiscovered, entry => entry.element == Card.FABRIC);
        Assert.Contains("Not enough resource to craft FABRIC", this.log.ToString());
    }

    [Fact]
    public void ThePoolViewListsBasicAndCraftableEntriesOnce() {
        Unlock();
        // The pool is refreshed twice, yet the rows appear once: nine basic rows and two blueprint
        // rows.
        for (int click = 0; click < 2; click++) {
            this.manager.UpdatePoolPopup();
            GameScene.Run(0.5f);
        }
        string[] basic = { "WOOD1", "WOOD2", "WOOD3", "YARN1", "GEM1", "GEM2", "GEM3", "HERB1", "HERB2" };
        Assert.Equal(basic.Select(name => $"[{name}] {name}"), GameScene.Rows(this.manager.gridPoolIllimited));
        Assert.Equal(new[] { "[BLUEPRINT] BLUEPRINT", "[BLUEPRINT] BLUEPRINT" }, GameScene.Rows(this.manager.gridPoolLimited));
    }

    [Fact]
    public void NewCardsCompleteLoneCardsFromThePoolAndDrawnCraftablesLeaveIt() {
        MethodInfo addNewCards = typeof(MemoryManagerBehavior).GetMethod("AddNewCards", BindingFlags.Instance | BindingFlags.NonPublic);
        // A lone FABRIC is completed while its craftable entry is there, which that uses up; the
        // lone GEM1 has no entry; the rest is drawn from the one basic entry, which stays.
        this.manager.cards = new List<Card> { Card.FABRIC, Card.GEM1 }.Concat(Enumerable.Repeat(Card.WOOD1, 8)).ToList();
        this.manager.resourcesDiscovered = new List<CardPoolElement> {
            new CardPoolElement(Card.FABRIC, PoolParameter.CRAFTABLE), new CardPoolElement(Card.HERB1, PoolParameter.BASIC)
        };
        // Ten cards in, fifteen out, making 25: one FABRIC, then fourteen HERB1.
        Assert.Equal(new[] { Card.FABRIC }.Concat(Enumerable.Repeat(Card.HERB1, 14)), (List<Card>)addNewCards.Invoke(this.manager, null));
        Assert.Equal(new[] { Card.HERB1 }, this.manager.resourcesDiscovered.Select(entry => entry.element));

        // With the pairs already there, each card drawn to fill the grid uses up its craftable entry.
        this.manager.cards = Enumerable.Repeat(Card.WOOD1, 20).ToList();
        // Twenty cards leave five places, filled one each from the five PICKAXE entries, so none
        // remain.
        this.manager.resourcesDiscovered = Enumerable.Range(0, 5).Select(entry => new CardPoolElement(Card.PICKAXE, PoolParameter.CRAFTABLE)).ToList();
        Assert.Equal(Enumerable.Repeat(Card.PICKAXE, 5), (List<Card>)addNewCards.Invoke(this.manager, null));
        Assert.Empty(this.manager.resourcesDiscovered);
    }
}
