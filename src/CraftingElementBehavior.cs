/*
 * Builds one recipe row in the crafting panel. The row has an icon for the crafted category, one
 * child row per required resource with its amount, and a button that reports the category back
 * through a CraftDelegate.
 */
using UnityEngine;

using UnityEngine.UI;

using System.Collections.Generic;

public delegate void CraftDelegate(CardCategory element);

public class CraftingElementBehavior : MonoBehaviour
{
    [SerializeField]
    Transform verticalLayout;

    [SerializeField]
    Image image;

    [SerializeField]
    ResourceCraftElementBehavior resourcePrefab;

    [SerializeField]
    Button button;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Icons come from Resources by category name; each call appends rows and another click
    /// listener without removing earlier ones.
    /// </summary>
    public void Initialize(CardCategory cardCategory, Dictionary<CardCategory, int> resourcesNeeded, CraftDelegate buttonCallback)
    {
        image.sprite = Resources.Load<Sprite>("Icons/CARDS/"+cardCategory.ToString());
        foreach(var resource in resourcesNeeded) {
            ResourceCraftElementBehavior elem = Instantiate(resourcePrefab);
            elem.Initialize(resource.Key, resource.Value);
            elem.transform.SetParent(this.verticalLayout, false);
        }
        button.onClick.AddListener(() => {
            buttonCallback(cardCategory);
        });
    }
}
