using UnityEngine;

using UnityEngine.UI;

public class MatchedResourceTileBehavior : MonoBehaviour
{
    public Image image;    
    public Text resName;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The card's imageName doubles as the sprite file name and the displayed label.
    /// </summary>
    public void Initialize(Card card)
    {

        this.image.sprite = Resources.Load<Sprite>("Icons/CARDS/"+card.imageName);
        this.resName.text = card.imageName;
    }
}
