/// <summary>
/// What TileContentHolder needs of a board tile or a preview tile to copy, apply and compare
/// content.
/// </summary>
public interface TileInterface
{
    TileParamsSet GetParamsSet();
    void SetParamsSet(TileParamsSet newParamsSet);
    TileComplexType GetComplexType();
    TileSimpleType GetPrimaryType();
}
