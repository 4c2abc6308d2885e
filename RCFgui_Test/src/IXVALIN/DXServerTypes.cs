namespace IXVALIN
{
    /// <summary>
    /// The DX cluster software a DXSpotsClient found behind its connection.
    /// </summary>
    public enum DXServerTypes
    {
        Unknown,
        AR_Cluster,
        CC_Cluster,
        CW_Skimmer,
        DX_Spider
    }
}
