/*
 * Decides what each new tile shows. PrepareAvailableContents narrows the inspector-configured
 * complex and simple descriptions to those of the current game mode and move count.
 * UpdateProbabilities rewrites the complex-type weights from the mode's curves. The
 * GenerateParamsSetForNewTile overloads then draw from those narrowed lists into a TileParamsSet.
 * Generation and GetSingleTileThreshold prepare the lists lazily whenever availableComplexContents
 * is empty, so an empty list also serves as the not-yet-prepared marker. The sets reach tiles
 * through TileInterface.SetParamsSet, and CheckTypeMatch tests a tile against a complex and
 * primary type.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One game mode's generation settings; PrepareAvailableContents uses the first entry whose
/// gameMode equals the current mode.
/// </summary>
[System.Serializable]
public class GameModeContent
{
    public GameMode gameMode;
    /// <summary>
    /// Order matters: availableComplexContents follows this array's order, and each curve maps the
    /// move count to a weight on the 1 to 100 roll scale used in generation.
    /// </summary>
    public TileComplexTypeProbabilityCurve[] complexTypesCurves;
    /// <summary>
    /// Only a prefix of this array is used, the first floor(Length × curve value) entries, so
    /// entries near the end become available only as the curve rises.
    /// </summary>
    public TileSimpleType[] simpleTypes;
    /// <summary>
    /// The default EaseInOut from (0,1) to (100,1) stays at 1 over that range, so every simple type
    /// is available by default.
    /// </summary>
    public AnimationCurve simpleTypesCountByMovesCurve = AnimationCurve.EaseInOut(0, 1, 100, 1);
    /// <summary>
    /// Returned unchanged by GetSingleTileThreshold.
    /// </summary>
    public float singleTileThreshold = 0.5f;
}

/// <summary>
/// SIMPLE sets fill only the primary fields, ONION sets fill primary and secondary, and MULTICOLOR
/// sets fill only primarySprite and primaryColor from the complex description. Unfilled fields keep
/// their defaults.
/// </summary>
[System.Serializable]
public class TileParamsSet
{
    public TileComplexType tileComplexType;
    public TileSimpleType primaryType;
    public TileSimpleType secondaryType;
    public Sprite primarySprite;
    public Color primaryColor;
    public Sprite secondarySprite;
    public Color secondaryColor;
}

public class TileContentHolder : MonoBehaviour 
{
    /// <summary>
    /// Set by Awake, so it is null before any Awake runs and the last instance to wake replaces
    /// earlier ones.
    /// </summary>
    public static TileContentHolder Instance;

    [Header("Game modes params")]
    public GameModeContent[] gameModesContents;

    [Space(20)]
    [Header("Tile complex types descriptions")]
    public TileComplexContent[] tileComplexContents;

    [Space(20)]
    [Header("Tile simple types descriptions")]
    public TileSimpleContent[] tileSimpleContents;

    /// <summary>
    /// Replaced by the matching gameModesContents entry in PrepareAvailableContents; a blank one is
    /// kept when no entry matches.
    /// </summary>
    private GameModeContent currentGameModeContent = new GameModeContent();

    /// <summary>
    /// Empty until PrepareAvailableContents runs; callers test Count == 0 to trigger lazy
    /// preparation.
    /// </summary>
    private List<TileComplexContent> availableComplexContents = new List<TileComplexContent>();
    private List<TileSimpleContent> availableSimpleContents = new List<TileSimpleContent>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Restores fixed weights on the shared descriptions. SIMPLE at 100 qualifies on every roll,
    /// MULTICOLOR at 10 on rolls 1 to 10, and EMPTY and ONION at 0 on none. Types outside these
    /// four keep their current weight.
    /// </summary>
    public void ResetProbabilities()
    {
        foreach (TileComplexContent ct in tileComplexContents)
        {
            switch (ct.tileComplexType)
            {
                case TileComplexType.EMPTY:
                    {
                        ct.probability = 0;
                    }
                    break;
                case TileComplexType.MULTICOLOR:
                    {
                        ct.probability = 10;
                    }
                    break;
                case TileComplexType.ONION:
                    {
                        ct.probability = 0;
                    }
                    break;
                case TileComplexType.SIMPLE:
                    {
                        ct.probability = 100;
                    }
                    break;
                default:
                    break;
            }
            
        }
    }

    /// <summary>
    /// Writes into the shared tileComplexContents objects, so the weights persist and are seen
    /// through availableComplexContents. Each curve updates only the first description of its type.
    /// For example, a curve worth 37.8 at the current move count sets probability to 37. The lists
    /// are then rebuilt so the simple-type count follows the same move count.
    /// </summary>
    public void UpdateProbabilities()
    {
        foreach(TileComplexTypeProbabilityCurve curve in currentGameModeContent.complexTypesCurves)
        {
            foreach(TileComplexContent ct in tileComplexContents)
            {
                if(curve.tileComplexType == ct.tileComplexType)
                {
                    ct.probability = Mathf.FloorToInt(curve.probabilityByMovesCurve.Evaluate(GameManager.Instance.GetMovesCount()));
                    break;
                }
            }
        }

        PrepareAvailableContents();
    }

    /// <summary>
    /// Prepares first so the threshold comes from the current mode's entry rather than the initial
    /// blank one.
    /// </summary>
    public float GetSingleTileThreshold()
    {
        if(availableComplexContents.Count == 0)
        {
            PrepareAvailableContents();
        }
        
        return currentGameModeContent.singleTileThreshold;
    }

    /// <summary>
    /// Rebuilds both lists from scratch, so calling it after a mode change replaces the previous
    /// mode's selection.
    /// </summary>
    public void PrepareAvailableContents()
    {
        GameMode currentGameMode = GameManager.Instance.GetCurrentGameMode();
        currentGameModeContent = new GameModeContent();
        bool contentFound = false;

        for(int i = 0; i < gameModesContents.Length; i++)
        {
            if(gameModesContents[i].gameMode == currentGameMode)
            {
                currentGameModeContent = gameModesContents[i];
                contentFound = true;
                break;
            }
        }

        if(!contentFound)
        {
            Quasarlog.Log("Current game mode content collection not found!");
        }

        availableComplexContents = new List<TileComplexContent>();
        availableSimpleContents = new List<TileSimpleContent>();

        // Adds one entry per curve, in curve order, from the first description of that type; a
        // curve whose type has no description adds nothing.
        foreach (TileComplexTypeProbabilityCurve currentCurve in currentGameModeContent.complexTypesCurves)
        {
            TileComplexType workingComplexType = currentCurve.tileComplexType;

            for(int i = 0; i < tileComplexContents.Length; i++)
            {
                if(workingComplexType == tileComplexContents[i].tileComplexType)
                {
                    availableComplexContents.Add(tileComplexContents[i]);
                    break;
                }
            }
        }

        // The scaled count is floored: 5 types at a curve value of 0.5 give floor(2.5) = 2, the
        // first two.
        int availableSimpleTypesCount = Mathf.FloorToInt(currentGameModeContent.simpleTypes.Length * currentGameModeContent.simpleTypesCountByMovesCurve.Evaluate(GameManager.Instance.GetMovesCount()));

        for (int i = 0; i < availableSimpleTypesCount; i++)
        {
            TileSimpleType workingSimpleType = currentGameModeContent.simpleTypes[i];

            for (int j = 0; j < tileSimpleContents.Length; j++)
            {
                if (workingSimpleType == tileSimpleContents[j].tileSimpleType)
                {
                    availableSimpleContents.Add(tileSimpleContents[j]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Draws a complex type, then the simple types it needs. Each draw rolls an integer from 1 to
    /// 100, since Random.Range excludes its upper int bound. It keeps every candidate whose
    /// probability is at least the roll and picks one of them uniformly. Example: with SIMPLE at
    /// 100 and MULTICOLOR at 10, a roll of 7 leaves both at 1 in 2, while a roll of 50 leaves only
    /// SIMPLE. MULTICOLOR therefore comes out 5% of the time.
    /// </summary>
    public TileParamsSet GenerateParamsSetForNewTile()
    {
        TileComplexContent complexContent = null;
        TileSimpleContent primaryContent = null;
        TileSimpleContent secondaryContent = null;

        int randomProb = 0;
        int randomIndex = 0;

        if(availableComplexContents.Count == 0)
        {
            PrepareAvailableContents();
        }

        randomProb = UnityEngine.Random.Range(1, 101);

        List<TileComplexContent> selectedComplexContents = new List<TileComplexContent>();

        foreach(TileComplexContent ctc in availableComplexContents)
        {
            if(ctc.probability >= randomProb)
            {
                selectedComplexContents.Add(ctc);
            }
        }

        randomIndex = UnityEngine.Random.Range(0, selectedComplexContents.Count);
        complexContent = selectedComplexContents[randomIndex];

        List<TileSimpleContent> selectedSimpleContents = new List<TileSimpleContent>();

        if (complexContent.tileComplexType == TileComplexType.SIMPLE)
        {
            randomProb = UnityEngine.Random.Range(1, 101);

            foreach (TileSimpleContent tsc in availableSimpleContents)
            {
                if (tsc.probability >= randomProb)
                {
                    selectedSimpleContents.Add(tsc);
                }
            }
            
            randomIndex = UnityEngine.Random.Range(0, selectedSimpleContents.Count);
            primaryContent = selectedSimpleContents[randomIndex];
        }
        else if (complexContent.tileComplexType == TileComplexType.ONION)
        {
            // ONION draws a primary, then a secondary with a fresh roll and a new list limited to
            // other types, so the two layers differ.
            randomProb = UnityEngine.Random.Range(1, 101);

            foreach (TileSimpleContent tsc in availableSimpleContents)
            {
                if (tsc.probability >= randomProb)
                {
                    selectedSimpleContents.Add(tsc);
                }
            }

            randomIndex = UnityEngine.Random.Range(0, selectedSimpleContents.Count);
            primaryContent = selectedSimpleContents[randomIndex];

            selectedSimpleContents = new List<TileSimpleContent>();
            randomProb = UnityEngine.Random.Range(1, 101);

            foreach (TileSimpleContent tsc in availableSimpleContents)
            {
                if (tsc.probability >= randomProb && tsc.tileSimpleType != primaryContent.tileSimpleType)
                {
                    selectedSimpleContents.Add(tsc);
                }
            }
            
            randomIndex = UnityEngine.Random.Range(0, selectedSimpleContents.Count);
            secondaryContent = selectedSimpleContents[randomIndex];
        }
        else if (complexContent.tileComplexType == TileComplexType.MULTICOLOR)
        {
        }

        TileParamsSet newParamsSet = new TileParamsSet();
        newParamsSet.tileComplexType = complexContent.tileComplexType;

        // MULTICOLOR takes its look from the complex description and keeps the default
        // primaryType; any other type, such as EMPTY, gets only its complex type.
        if (complexContent.tileComplexType == TileComplexType.SIMPLE || complexContent.tileComplexType == TileComplexType.ONION)
        {
            if (primaryContent != null)
            {
                newParamsSet.primaryType = primaryContent.tileSimpleType;
                newParamsSet.primarySprite = primaryContent.tSprite;
                newParamsSet.primaryColor = primaryContent.tColor;
            }

            if(secondaryContent != null)
            {
                newParamsSet.secondaryType = secondaryContent.tileSimpleType;
                newParamsSet.secondarySprite = secondaryContent.tSprite;
                newParamsSet.secondaryColor = secondaryContent.tColor;
            }
        }
        else if (complexContent.tileComplexType == TileComplexType.MULTICOLOR)
        {
            newParamsSet.primarySprite = complexContent.tSprite;
            newParamsSet.primaryColor = complexContent.tColor;
        }

        return newParamsSet;
    }

    /// <summary>
    /// Works like the random overload, but the complex type is given. It takes the first entry of
    /// that type from availableComplexContents, so the type must be among the current mode's
    /// curves, and that type's probability is ignored.
    /// </summary>
    public TileParamsSet GenerateParamsSetForNewTile(TileComplexType complexType)
    {
        TileComplexContent complexContent = null;
        TileSimpleContent primaryContent = null;
        TileSimpleContent secondaryContent = null;

        int randomProb = 0;
        int randomIndex = 0;

        if (availableComplexContents.Count == 0)
        {
            PrepareAvailableContents();
        }

        foreach(TileComplexContent ctc in availableComplexContents)
        {
            if(ctc.tileComplexType == complexType)
            {
                complexContent = ctc;
                break;
            }
        }

        List<TileSimpleContent> selectedSimpleContents = new List<TileSimpleContent>();

        if (complexContent.tileComplexType == TileComplexType.SIMPLE)
        {
            randomProb = UnityEngine.Random.Range(1, 101);

            foreach (TileSimpleContent tsc in availableSimpleContents)
            {
                if (tsc.probability >= randomProb)
                {
                    selectedSimpleContents.Add(tsc);
                }
            }

            randomIndex = UnityEngine.Random.Range(0, selectedSimpleContents.Count);
            primaryContent = selectedSimpleContents[randomIndex];
        }
        else if (complexContent.tileComplexType == TileComplexType.ONION)
        {
            randomProb = UnityEngine.Random.Range(1, 101);

            foreach (TileSimpleContent tsc in availableSimpleContents)
            {
                if (tsc.probability >= randomProb)
                {
                    selectedSimpleContents.Add(tsc);
                }
            }

            randomIndex = UnityEngine.Random.Range(0, selectedSimpleContents.Count);
            primaryContent = selectedSimpleContents[randomIndex];

            selectedSimpleContents = new List<TileSimpleContent>();
            randomProb = UnityEngine.Random.Range(1, 101);

            foreach (TileSimpleContent tsc in availableSimpleContents)
            {
                if (tsc.probability >= randomProb && tsc.tileSimpleType != primaryContent.tileSimpleType)
                {
                    selectedSimpleContents.Add(tsc);
                }
            }

            randomIndex = UnityEngine.Random.Range(0, selectedSimpleContents.Count);
            secondaryContent = selectedSimpleContents[randomIndex];
        }
        else if (complexContent.tileComplexType == TileComplexType.MULTICOLOR)
        {
        }

        TileParamsSet newParamsSet = new TileParamsSet();
        newParamsSet.tileComplexType = complexContent.tileComplexType;

        if (complexContent.tileComplexType == TileComplexType.SIMPLE || complexContent.tileComplexType == TileComplexType.ONION)
        {
            if (primaryContent != null)
            {
                newParamsSet.primaryType = primaryContent.tileSimpleType;
                newParamsSet.primarySprite = primaryContent.tSprite;
                newParamsSet.primaryColor = primaryContent.tColor;
            }

            if (secondaryContent != null)
            {
                newParamsSet.secondaryType = secondaryContent.tileSimpleType;
                newParamsSet.secondarySprite = secondaryContent.tSprite;
                newParamsSet.secondaryColor = secondaryContent.tColor;
            }
        }
        else if (complexContent.tileComplexType == TileComplexType.MULTICOLOR)
        {
            newParamsSet.primarySprite = complexContent.tSprite;
            newParamsSet.primaryColor = complexContent.tColor;
        }

        return newParamsSet;
    }

    /// <summary>
    /// Builds a set for exactly the given types, with no randomness. It searches the full
    /// tileComplexContents and tileSimpleContents instead of the available lists and never prepares
    /// them. secondaryType is read only for ONION, and a simple type with no description leaves its
    /// fields at defaults.
    /// </summary>
    public TileParamsSet GenerateParamsSetForNewTile(TileComplexType complexType, TileSimpleType primaryType, TileSimpleType secondaryType)
    {
        TileComplexContent complexContent = null;
        TileSimpleContent primaryContent = null;
        TileSimpleContent secondaryContent = null;

        foreach (TileComplexContent ctc in tileComplexContents)
        {
            if (ctc.tileComplexType == complexType)
            {
                complexContent = ctc;
                break;
            }
        }
        
        if (complexContent.tileComplexType == TileComplexType.SIMPLE)
        {
            foreach (TileSimpleContent tsc in tileSimpleContents)
            {
                if(tsc.tileSimpleType == primaryType)
                {
                    primaryContent = tsc;
                    break;
                }
            }
        }
        else if (complexContent.tileComplexType == TileComplexType.ONION)
        {
            foreach (TileSimpleContent tsc in tileSimpleContents)
            {
                if (tsc.tileSimpleType == primaryType)
                {
                    primaryContent = tsc;
                    break;
                }
            }

            foreach (TileSimpleContent tsc in tileSimpleContents)
            {
                if (tsc.tileSimpleType == secondaryType)
                {
                    secondaryContent = tsc;
                    break;
                }
            }
        }
        else if (complexContent.tileComplexType == TileComplexType.MULTICOLOR)
        {

        }

        TileParamsSet newParamsSet = new TileParamsSet();
        newParamsSet.tileComplexType = complexContent.tileComplexType;

        if (complexContent.tileComplexType == TileComplexType.SIMPLE || complexContent.tileComplexType == TileComplexType.ONION)
        {
            if (primaryContent != null)
            {
                newParamsSet.primaryType = primaryContent.tileSimpleType;
                newParamsSet.primarySprite = primaryContent.tSprite;
                newParamsSet.primaryColor = primaryContent.tColor;
            }

            if (secondaryContent != null)
            {
                newParamsSet.secondaryType = secondaryContent.tileSimpleType;
                newParamsSet.secondarySprite = secondaryContent.tSprite;
                newParamsSet.secondaryColor = secondaryContent.tColor;
            }
        }
        else if (complexContent.tileComplexType == TileComplexType.MULTICOLOR)
        {
            newParamsSet.primarySprite = complexContent.tSprite;
            newParamsSet.primaryColor = complexContent.tColor;
        }

        return newParamsSet;
    }

    public void ApplyTileContent<T>(T targetTile, TileParamsSet newTileParams) where T : TileInterface
    {
        targetTile.SetParamsSet(newTileParams);
    }

    /// <summary>
    /// The target receives the source's GetParamsSet result; TileNext builds that from the sprites
    /// and colors its images currently show.
    /// </summary>
    public void CopyTileContent<T, U>(T sourceTile, U targetTile) where T : TileInterface where U : TileInterface
    {
        targetTile.SetParamsSet(sourceTile.GetParamsSet());
    }

    /// <summary>
    /// When checking SIMPLE or ONION, a SIMPLE or ONION tile matches if its primary type equals
    /// checkPrimaryType, a MULTICOLOR tile always matches, and any other tile, such as EMPTY, does
    /// not. Checking MULTICOLOR matches every tile whatever its type, and any other check type
    /// matches nothing. Secondary types are never compared.
    /// </summary>
    public bool CheckTypeMatch<T>(T targetTile, TileComplexType checkComplexType, TileSimpleType checkPrimaryType) where T : TileInterface
    {
        bool isMatched = false;

        if (checkComplexType == TileComplexType.SIMPLE)
        {
            if(targetTile.GetComplexType() == TileComplexType.SIMPLE)
            {
                isMatched = (targetTile.GetPrimaryType() == checkPrimaryType) ? true : false;
            }
            else if (targetTile.GetComplexType() == TileComplexType.ONION)
            {
                isMatched = (targetTile.GetPrimaryType() == checkPrimaryType) ? true : false;
            }
            else if (targetTile.GetComplexType() == TileComplexType.MULTICOLOR)
            {
                isMatched = true;
            }
        }
        else if (checkComplexType == TileComplexType.ONION)
        {
            if (targetTile.GetComplexType() == TileComplexType.SIMPLE)
            {
                isMatched = (targetTile.GetPrimaryType() == checkPrimaryType) ? true : false;
            }
            else if (targetTile.GetComplexType() == TileComplexType.ONION)
            {
                isMatched = (targetTile.GetPrimaryType() == checkPrimaryType) ? true : false;
            }
            else if (targetTile.GetComplexType() == TileComplexType.MULTICOLOR)
            {
                isMatched = true;
            }
        }
        else if (checkComplexType == TileComplexType.MULTICOLOR)
        {
            isMatched = true;
        }
        else
        {
            isMatched = false;
        }
        
        return isMatched;
    }
}
