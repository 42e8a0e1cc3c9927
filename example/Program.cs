/*
 * Runs the game from the console. After building the scene and running half a second of frames so
 * the grid is dealt, it reads one command per line until "quit" or the end of input. Each command
 * is matched against tiles, crafting rows and inventory rows read afresh from the scene, then
 * fires the click a button would deliver; half a second of frames lets delayed coroutines finish
 * before the screen is printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The engine's part: loads the scene, runs frames, turns each typed command into the click the
// game's buttons deliver and prints the screen as text.
MemoryManagerBehavior manager = GameScene.Build();
GameScene.Run(0.5f);
Print(false);
Console.WriteLine("Commands: tile N (0 to 24, row by row), use CATEGORY, craft N, pool, quit");
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string command = words.FirstOrDefault(), argument = words.ElementAtOrDefault(1);
    // A missing or non-numeric argument becomes -1, which fails every index check below.
    int number = int.TryParse(argument, out int parsed) ? parsed : -1;
    List<ResourceTileBehavior> tiles = GameScene.Children<ResourceTileBehavior>(manager.tGrid);
    List<CraftingElementBehavior> recipes = GameScene.Children<CraftingElementBehavior>(manager.gridCrafting);
    // "use" compares its argument with the first text under each inventory row, the category name
    // as the rows print it, so "use YARN" picks the yarn row.
    InventoryElementBehavior row = GameScene.Children<InventoryElementBehavior>(manager.gridInventory)
        .FirstOrDefault(element => element.GetComponentInChildren<Text>().text == argument);
    if (command == "tile" && number >= 0 && number < tiles.Count) {
        tiles[number].OnClickEvent();
    } else if (command == "use" && row != null) {
        row.GetComponentInChildren<Button>().onClick.Invoke();
    } else if (command == "craft" && number >= 0 && number < recipes.Count) {
        recipes[number].GetComponentInChildren<Button>().onClick.Invoke();
    } else if (command == "pool") {
        manager.UpdatePoolPopup();
    } else {
        Console.WriteLine("No such command, tile or row: " + line);
        // An unknown line runs no frames and prints no screen.
        continue;
    }
    GameScene.Run(0.5f);
    Print(command == "pool");
}

void Print(bool pool) {
    List<ResourceTileBehavior> tiles = GameScene.Children<ResourceTileBehavior>(manager.tGrid);
    // Each line holds nbColumns tiles and is labelled with its first tile's index; with five
    // columns the labels are 0, 5, 10, 15, 20.
    for (int row = 0; row < tiles.Count; row += manager.nbColumns) {
        Console.WriteLine($"{row,2}: " + string.Join(" ", tiles.Skip(row).Take(manager.nbColumns).Select(tile => GameScene.Shows(tile).PadRight(9))).TrimEnd());
    }
    PrintRows("Inventory", manager.gridInventory);
    PrintRows("Crafting", manager.gridCrafting);
    if (pool) {
        PrintRows("Pool, unlimited", manager.gridPoolIllimited);
        PrintRows("Pool, limited", manager.gridPoolLimited);
    }
}

void PrintRows(string title, Component grid) {
    Console.WriteLine(title + ":");
    List<string> rows = GameScene.Rows(grid);
    for (int index = 0; index < rows.Count; index++) {
        Console.WriteLine($"  {index}: " + rows[index]);
    }
}
