namespace BranoMex.Oxygene.PERWAPI.PDB
{
    /// <summary>The debug information of a method, as a symbol reader returns it.</summary>
    public class Method
    {
    }
}
