/*
 * Holds one grid cell's visuals and state: a primary image plus an optional secondary layer with a
 * border, typed by complex and simple tile types and driven by Animator triggers. Other code reads
 * and writes a cell as a TileParamsSet. SetParamsSet restyles the images, re-centres them and
 * makes them visible, and SetEmpty clears the cell. The flags carry marks for each cell, such as
 * destroy requests, which a click sets during remove-bonus targeting.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tile : MonoBehaviour, TileInterface
{
    public int indRow;
    public int indCol;

    public Image primaryImage;

    public GameObject secondary;
    public Image secondaryImage;
    public Image secondaryBorder;

    public bool appearFlag;
    public bool checkedFlag = false;
    public bool destroyFlag = false;
    public bool destroyFullFlag = false;

    public bool anchorTile = false;

    [SerializeField] TileComplexType tileComplexType;
    [SerializeField] TileSimpleType primaryType;
    [SerializeField] TileSimpleType secondaryType;
    
    private Animator anim;


    void Awake()
    {
        // Child objects are found by name, so the prefab must contain secondary and primaryImage,
        // and secondary must contain secondaryImage and secondaryBorder.
        secondary = transform.Find("secondary").gameObject; //child gameObject
        primaryImage = transform.Find("primaryImage").GetComponent<Image>();
        secondaryImage = secondary.transform.Find("secondaryImage").GetComponent<Image>();
        secondaryBorder = secondary.transform.Find("secondaryBorder").GetComponent<Image>();


        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }
    }

    /// <summary>
    /// The single-sprite form hides the secondary layer by clearing its sprite and color and
    /// turning the border off.
    /// </summary>
    public void ApplyContent(Sprite newPrimarySprite, Color newPrimaryColor)
    {
        primaryImage.sprite = newPrimarySprite;
        primaryImage.color = newPrimaryColor;

        secondaryImage.sprite = null;
        secondaryImage.color = Color.clear;

        //set border visibility
        secondaryBorder.gameObject.SetActive(false);
    }

    /// <summary>
    /// The border object is active only when a secondary sprite is given.
    /// </summary>
    public void ApplyContent(Sprite newPrimarySprite, Color newPrimaryColor, Sprite newSecondarySprite, Color newSecondaryColor)
    {
        primaryImage.sprite = newPrimarySprite;
        primaryImage.color = newPrimaryColor;

        secondaryImage.sprite = newSecondarySprite;
        secondaryImage.color = newSecondaryColor;

        //set border visibility
        secondaryBorder.gameObject.SetActive(!(newSecondarySprite == null));
    }

    public void SetVisible()
    {
        primaryImage.enabled = true;
        secondaryImage.enabled = true;
        secondaryBorder.enabled = true;
        checkedFlag = false;
        destroyFlag = false;
        destroyFullFlag = false;
    }

    /// <summary>
    /// SetParamsSet fills the images from a default set and makes them visible, so they are
    /// disabled after that call. The pending Appear, Hide and Destroy triggers are cleared before
    /// Reset fires, so none of them plays later.
    /// </summary>
    public void SetEmpty()
    {

        TileParamsSet emptySet = new TileParamsSet();
        emptySet.tileComplexType = TileComplexType.EMPTY;
        SetParamsSet(emptySet);

        primaryImage.enabled = false;
        secondaryImage.enabled = false;
        secondaryBorder.enabled = false;
        checkedFlag = false;
        destroyFlag = false;
        destroyFullFlag = false;
        appearFlag = false;
        anchorTile = false;
        anim.ResetTrigger("Appear");
        anim.ResetTrigger("Hide");
        anim.ResetTrigger("Destroy");
        anim.SetTrigger("Reset");
    }

    public void HideInnerShadowAndBorder()
    {
        this.secondaryBorder.enabled = false;
    }

    public void ResetImages()
    {
        primaryImage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        secondaryImage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public void ResetAnimation(){
        anim.SetTrigger("Reset");
    }

    public void PlayDestroyAnimation(){
        anim.SetTrigger("Destroy");
    }

    /// <summary>
    /// An ONION tile hides only its primary layer, using a separate trigger.
    /// </summary>
    public void PlayHideAnimation(){
        if(tileComplexType == TileComplexType.ONION){
            anim.SetTrigger("HidePrimary");
        }else{
            anim.SetTrigger("Hide");
        }
        
    }

    public void PlayAppearAnimation(){
        anim.SetTrigger("Appear");
    }

    //REACT ON CLICK

    public void ClickEventAction(){
        // Acts only while the game awaits a bonus target for RemoveBonus. A click on an EMPTY tile
        // is ignored; otherwise the tile is marked for full destruction before the game is told
        // targeting is done.
        if(GameManager.Instance.gameState == GameplayState.WaitingForBonusUsed && GameManager.Instance.GetCurrentBonus() == BonusType.RemoveBonus){
            if(this.tileComplexType != TileComplexType.EMPTY){
                destroyFlag = true;
                destroyFullFlag = true;
                GameManager.Instance.BonusTargetingCompleteConfirmation();
            }
        }
    }

    /// <summary>
    /// Takes a snapshot of the types plus the images' current sprites and colors, in the form
    /// SetParamsSet accepts.
    /// </summary>
    public TileParamsSet GetParamsSet()
    {
        TileParamsSet result = new TileParamsSet();
        result.tileComplexType = this.tileComplexType;
        result.primaryType = this.primaryType;
        result.secondaryType = this.secondaryType;
        result.primarySprite = primaryImage.sprite;
        result.primaryColor = primaryImage.color;
        result.secondarySprite = secondaryImage.sprite;
        result.secondaryColor = secondaryImage.color;


        return result;
    }

    /// <summary>
    /// Promotes an ONION tile's secondary layer to a SIMPLE tile set; any other tile yields an
    /// EMPTY set.
    /// </summary>
    public TileParamsSet GetSecondaryParamsSet()
    {
        TileParamsSet result = new TileParamsSet();
        if(tileComplexType == TileComplexType.ONION){
            result.tileComplexType = TileComplexType.SIMPLE;
            result.primaryType = secondaryType;
            result.primarySprite = secondaryImage.sprite;
            result.primaryColor = secondaryImage.color;
        }else{
            result.tileComplexType = TileComplexType.EMPTY;
        }


        return result;
    }

    /// <summary>
    /// Stores the types first, then restyles the images, zeroes their offsets, and resets
    /// visibility and the check flags.
    /// </summary>
    public void SetParamsSet(TileParamsSet newParamsSet)
    {

        this.tileComplexType = newParamsSet.tileComplexType;
        this.primaryType = newParamsSet.primaryType;
        this.secondaryType = newParamsSet.secondaryType;
        ApplyContent(newParamsSet.primarySprite, newParamsSet.primaryColor, newParamsSet.secondarySprite, newParamsSet.secondaryColor);
        ResetImages();
        SetVisible();
    }

    public TileComplexType GetComplexType()
    {
        return tileComplexType;
    }
    public TileSimpleType GetPrimaryType()
    {
        return primaryType;
    }
    public TileSimpleType GetSecondaryType()
    {
        return secondaryType;
    }



}
