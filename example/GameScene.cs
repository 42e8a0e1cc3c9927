using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds what the game's scene, prefabs and Resources folder hold, runs
/// frames and reads the screen back from the scene. The example and the tests share it.
/// </summary>
public static class GameScene {
    /// <summary>
    /// Empties the player loop, then loads a new scene and returns its manager.
    /// </summary>
    public static MemoryManagerBehavior Build() {
        PlayerLoop.Clear();
        Resources.Store("Prefabs/EmptyResource", new GameObject("EmptyResource").transform);
        Resources.Store("Prefabs/HiddenResource", new GameObject("HiddenResource").transform);
        Resources.Store("Prefabs/MatchedResource", Prefab<MatchedResourceTileBehavior>("image", "resName").transform);
        // The art is missing: each icon is a blank placeholder named after its file.
        IEnumerable<string> icons = typeof(Card).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(field => ((Card)field.GetValue(null)).imageName).Concat(Enum.GetNames(typeof(CardCategory)));
        foreach (string icon in icons) {
            Resources.Store("Icons/CARDS/" + icon, new Sprite { name = icon });
        }

        var scene = new GameObject("MemoryManager");
        MemoryManagerBehavior manager = scene.AddComponent<MemoryManagerBehavior>();
        manager.tGrid = Grid(scene, "Grid");
        manager.gridInventory = Grid(scene, "Inventory");
        manager.gridCrafting = Grid(scene, "Crafting");
        manager.gridPoolIllimited = Grid(scene, "PoolIllimited");
        manager.gridPoolLimited = Grid(scene, "PoolLimited");
        manager.tFullCard = new GameObject("FullCard").AddComponent<ResourceTileBehavior>();
        manager.inventoryElementPrefab = Prefab<InventoryElementBehavior>("image", "categoryResourceName", "inventoryNumber", "button");
        manager.craftingElementPrefab = Prefab<CraftingElementBehavior>("image", "verticalLayout", "button");
        typeof(CraftingElementBehavior).GetField("resourcePrefab", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(manager.craftingElementPrefab, Prefab<ResourceCraftElementBehavior>("imageElement", "numberNeeded"));
        manager.poolTilePrefab = Prefab<MatchedResourceTileBehavior>("image", "resName");
        PlayerLoop.Load(scene);
        return manager;
    }

    static GridLayoutGroup Grid(GameObject scene, string name) {
        var grid = new GameObject(name);
        grid.transform.SetParent(scene.transform, false);
        return grid.AddComponent<GridLayoutGroup>();
    }

    /// <summary>
    /// A prefab holding the behaviour, with one child for each named field, set to that child's
    /// Transform or to a new component of the field's type on it.
    /// </summary>
    static T Prefab<T>(params string[] fields) where T : MonoBehaviour, new() {
        T behaviour = new GameObject(typeof(T).Name).AddComponent<T>();
        foreach (string name in fields) {
            FieldInfo field = typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var child = new GameObject(name);
            child.transform.SetParent(behaviour.transform, false);
            field.SetValue(behaviour, field.FieldType == typeof(Transform) ? child.transform : child.AddComponent(field.FieldType));
        }
        return behaviour;
    }

    /// <summary>
    /// Runs frames of a twentieth of a second for the given frame time.
    /// </summary>
    public static void Run(float seconds) {
        for (int frame = 0; frame < Math.Round(seconds * 20); frame++) {
            PlayerLoop.RunFrame(0.05f);
        }
    }

    /// <summary>
    /// The behaviour on each child of a grid or row, in order.
    /// </summary>
    public static List<T> Children<T>(Component parent) where T : Component {
        return parent.transform.Cast<Transform>().Select(child => child.GetComponentInChildren<T>()).ToList();
    }

    /// <summary>
    /// What a tile shows now: ## face down, .. cleared, else the name on its face.
    /// </summary>
    public static string Shows(ResourceTileBehavior tile) {
        Transform view = tile.transform.Cast<Transform>().LastOrDefault();
        string name = view?.gameObject.name;
        return name == "HiddenResource" ? "##" : name == "EmptyResource" ? ".." : view?.GetComponentInChildren<Text>().text;
    }

    /// <summary>
    /// Each row of a grid as the screen shows it, in order.
    /// </summary>
    public static List<string> Rows(Component grid) {
        return grid.transform.Cast<Transform>().Select(Describe).ToList();
    }

    /// <summary>
    /// A row as the screen shows it: its icons' sprite names in brackets and its texts, in order.
    /// </summary>
    public static string Describe(Transform node) {
        if (node.Cast<Transform>().Any()) {
            return string.Join(" ", node.Cast<Transform>().Select(Describe).Where(part => part != ""));
        }
        Image image = node.GetComponentInChildren<Image>();
        return image != null ? "[" + image.sprite?.name + "]" : node.GetComponentInChildren<Text>()?.text ?? "";
    }
}
