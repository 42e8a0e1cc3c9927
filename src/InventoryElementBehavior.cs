/*
 * Shows one inventory slot: an icon and label loaded from a category name, a count set from
 * outside as text, and a button that passes this slot to the callback given at setup.
 */
using UnityEngine;

using UnityEngine.UI;
using System;

public class InventoryElementBehavior : MonoBehaviour
{
    [SerializeField]
    private Image image;

    [SerializeField]
    private Text categoryResourceName;

    [SerializeField]
    private Text inventoryNumber;

    [SerializeField]
    private Button button;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Initialize(string categoryName, Action<InventoryElementBehavior> buttonCallback) {
        image.sprite = Resources.Load<Sprite>("Icons/CARDS/"+categoryName);
        categoryResourceName.text = categoryName;
        button.onClick.AddListener(() => {
            buttonCallback(this);
        });
    }

    /// <summary>
    /// The caller formats the count; nothing here tracks it.
    /// </summary>
    public void UpdateNumber(string numberUpdated) {
        inventoryNumber.text = numberUpdated;
    }
}
