/*
 * Shows a tile's content on UI images and drives its Animator, implementing TileInterface so
 * TileContentHolder can set and copy its TileParamsSet. SetParamsSet is the main entry point and
 * SetEmpty builds on it. It stores the types, draws sprites and colors, clears state flags and
 * pending triggers, and makes the images visible. GetParamsSet reads sprites and colors back from
 * the images, so a copied set matches what is on screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileNext : MonoBehaviour, TileInterface
{
    public bool isSmall;
    public bool appearFlag;
    public bool destroyFlag;
    public bool destroyFullFlag;
    public bool anchorTile;

    public int ind;

    [SerializeField]
    private TileComplexType tileComplexType;

    [SerializeField]
    private TileSimpleType primaryType;
    [SerializeField]
    private TileSimpleType secondaryType;

    private Image primaryImage;
    private GameObject secondary;
    private Image secondaryImage;
    private Image secondaryBorder;

    private Animator anim;

    /// <summary>
    /// Requires children named primaryImage and secondary, the latter holding secondaryImage and
    /// secondaryBorder; if a child is missing, Find returns null and these lookups throw.
    /// </summary>
    private void Awake()
    {
        secondary = transform.Find("secondary").gameObject;

        primaryImage = transform.Find("primaryImage").GetComponent<Image>();
        secondaryImage = secondary.transform.Find("secondaryImage").GetComponent<Image>();
        secondaryBorder = secondary.transform.Find("secondaryBorder").GetComponent<Image>();

        ind = 0;

        anim = GetComponent<Animator>();
    }
    
    public void ApplyContent(Sprite newPrimarySprite, Color newPrimaryColor)
    {
        primaryImage.sprite = newPrimarySprite;
        primaryImage.color = newPrimaryColor;

        secondaryImage.sprite = null;
        secondaryImage.color = Color.clear;

        secondaryBorder.gameObject.SetActive(false);
    }

    public void ApplyContent(Sprite newPrimarySprite, Color newPrimaryColor, Sprite newSecondarySprite, Color newSecondaryColor)
    {
        primaryImage.sprite = newPrimarySprite;
        primaryImage.color = newPrimaryColor;

        secondaryImage.sprite = newSecondarySprite;
        secondaryImage.color = newSecondaryColor;

        // The border shows only when a secondary sprite is given, so SIMPLE and MULTICOLOR sets,
        // whose secondarySprite stays null, hide it.
        secondaryBorder.gameObject.SetActive((newSecondarySprite == null) ? false : true);        
    }

    public void SetVisible()
    {
        primaryImage.enabled = true;
        secondaryImage.enabled = true;
        secondaryBorder.enabled = true;

        destroyFlag = false;
        destroyFullFlag = false;
    }

    public void SetEmpty()
    {
        TileParamsSet emptyParamsSet = new TileParamsSet();
        emptyParamsSet.tileComplexType = TileComplexType.EMPTY;

        SetParamsSet(emptyParamsSet);

        // Must follow SetParamsSet, whose SetVisible call re-enables all three images.
        primaryImage.enabled = false;
        secondaryImage.enabled = false;
        secondaryBorder.enabled = false;
    }

    public void HideInnerShadowAndBorder()
    {
        secondaryBorder.enabled = false;
    }

    public void ResetImages()
    {
        primaryImage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        secondaryImage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public void ResetAnimation()
    {
        anim.SetTrigger("Reset");
    }

    public void PlayDestroyAnimation()
    {
        anim.SetTrigger("Destroy");
    }

    public void PlayHideAnimation()
    {
        anim.SetTrigger("Hide");
    }

    public void PlayAppearAnimation()
    {
        if (!isSmall)
        {
            anim.SetTrigger("Appear");
        }            
        else
        {
            anim.SetTrigger("AppearSmall");
        }
    }

    public void PlaySmallToIdleAnimation()
    {
        // Leaves the small state once; later calls do nothing until isSmall is set again.
        if (isSmall)
        {
            anim.SetTrigger("Idle");
            isSmall = false;
        }
    }

    public TileParamsSet GetParamsSet()
    {
        TileParamsSet currentParams = new TileParamsSet();

        currentParams.tileComplexType = tileComplexType;
        currentParams.primaryType = primaryType;
        currentParams.secondaryType = secondaryType;
        currentParams.primarySprite = primaryImage.sprite;
        currentParams.primaryColor = primaryImage.color;
        currentParams.secondarySprite = secondaryImage.sprite;
        currentParams.secondaryColor = secondaryImage.color;

        return currentParams;
    }

    public void SetParamsSet(TileParamsSet newParamsSet)
    {
        tileComplexType = newParamsSet.tileComplexType;
        primaryType = newParamsSet.primaryType;
        secondaryType = newParamsSet.secondaryType;

        ApplyContent(newParamsSet.primarySprite, newParamsSet.primaryColor, newParamsSet.secondarySprite, newParamsSet.secondaryColor);

        isSmall = false;
        destroyFlag = false;
        destroyFullFlag = false;
        appearFlag = false;
        anchorTile = false;

        // Clears every trigger that may still be pending before setting Reset, so an animation
        // queued for the old content does not play on the new one.
        anim.ResetTrigger("Appear");
        anim.ResetTrigger("Hide");
        anim.ResetTrigger("Destroy");
        anim.ResetTrigger("Idle");
        anim.ResetTrigger("AppearSmall");
        anim.SetTrigger("Reset");

        ResetImages();
        // Runs last, so the images are enabled and the destroy flags cleared whatever state a
        // previous SetEmpty or destroy left.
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
