using UnityEngine;

using UnityEngine.UI;

public class ResourceCraftElementBehavior : MonoBehaviour
{
    [SerializeField]
    private Image imageElement;

    [SerializeField]
    private Text numberNeeded;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The sprite file name must equal the CardCategory member name.
    /// </summary>
    public void Initialize(CardCategory card, int numberNeeded) {
        this.imageElement.sprite = Resources.Load<Sprite>("Icons/CARDS/"+card.ToString());
        this.numberNeeded.text = numberNeeded.ToString();
    }

}
