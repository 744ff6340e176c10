namespace BranoMex.Oxygene.PERWAPI.PDB
{
    /// <summary>The kinds of local variable signature a symbol writer uses.</summary>
    public enum LocalVarSigType
    {
        /// <summary>Native signatures</summary>
        CorSigNative = 0
    }
}
