/*
 * Drives one grid tile through HIDDEN, MATCHED (face up) and EMPTY states by swapping a single
 * visual child. ChangeState flips at once, while EmptyState and RefreshMatched only set flags that
 * Update turns into coroutines on a later frame. CleanTile empties the tile after 0.2 seconds, and
 * RefreshDisplay waits for EMPTY, writes mCard into the revealed copy and hides the tile. Clicks
 * go upward by message to ChangeStateEventTile.
 */
using UnityEngine;
using System.Collections;

public enum TILE_STATE {
    MATCHED,

    EMPTY,
    HIDDEN
};
public class ResourceTileBehavior : MonoBehaviour
{
    public TILE_STATE sTileState;

    public Transform tEmpty;

    public Transform tHidden;

    public Transform tRevealed;

    public Transform tCurrentChild;

    public Card mCard;

    private bool refreshMatchedState = false;
    private bool emptyState = false;
    // Start is called before the first frame update
    void Start()
    {
    }

    public void Initialize(){
        tEmpty = Resources.Load<Transform>("Prefabs/EmptyResource");
        tHidden = Resources.Load<Transform>("Prefabs/HiddenResource");
        // The revealed view is one instance per tile, copied under the tile when shown and
        // destroyed with it, unlike the shared empty and hidden prefabs.
        tRevealed = Instantiate(Resources.Load<Transform>("Prefabs/MatchedResource"));

        // Starting EMPTY lets the queued RefreshDisplay run at once, so the tile shows its hidden
        // face with the card already set.
        sTileState = TILE_STATE.EMPTY;
        RefreshMatched();
    }

    void OnDestroy() {
        if(tRevealed != null) {
            Destroy(tRevealed.gameObject);
        }
    }

    public void RefreshMatched() {
        refreshMatchedState = true;
    }

    IEnumerator RefreshDisplay() {
        // For the tiles of a match that triggers a refill, both flags are set in one frame; this
        // wait keeps the new card from showing before CleanTile's delay ends.
        yield return new WaitUntil( () => sTileState == TILE_STATE.EMPTY);
        this.sTileState = TILE_STATE.HIDDEN;
        this.tRevealed.GetComponentInChildren<MatchedResourceTileBehavior>().Initialize(mCard);
        InstanciateChild();
    }

    void Update(){
        if(emptyState) {
            emptyState = false;
            StartCoroutine("CleanTile");
        }
        if(refreshMatchedState) {
            refreshMatchedState = false;
            StartCoroutine("RefreshDisplay");
        }
    }

    IEnumerator CleanTile() {
        yield return new WaitForSeconds(0.2f);
        this.sTileState = TILE_STATE.EMPTY;
        InstanciateChild();
    }

    public void OnClickEvent() {
        SendMessageUpwards("ChangeStateEventTile", this);
    }

    public void ChangeState() {
        if(this.sTileState == TILE_STATE.HIDDEN) {
            this.sTileState = TILE_STATE.MATCHED;
            InstanciateChild();
        }else if(this.sTileState == TILE_STATE.MATCHED){
            this.sTileState = TILE_STATE.HIDDEN;
            InstanciateChild();
        }
    }

    public void EmptyState() {
        this.emptyState = true;
    }

    /// <summary>
    /// Each call destroys the current child and copies the state's template, so a card written into
    /// tRevealed appears only on the next reveal.
    /// </summary>
    private void InstanciateChild() {
        Transform elem = null;
        switch(sTileState) {
            case TILE_STATE.EMPTY:
                elem = tEmpty;
            break;
            case TILE_STATE.HIDDEN :
                elem = tHidden;
            break;
            case TILE_STATE.MATCHED :
                elem = tRevealed;
            break;
            default:
                Debug.LogError("Trying to access some unknown state"+this.sTileState.ToString());
                return;
            
        }
        if(tCurrentChild != null) {
            Destroy(tCurrentChild.gameObject);
        }
        this.tCurrentChild = Instantiate(elem);
        this.tCurrentChild.SetParent(transform, false);
    }
}
