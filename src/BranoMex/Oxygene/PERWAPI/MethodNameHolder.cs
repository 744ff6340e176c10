namespace BranoMex.Oxygene.PERWAPI
{
    /// <summary>Something that holds a method's name</summary>
    public interface MethodNameHolder
    {
        /// <summary>Gets the name of the method</summary>
        string Name { get; }
    }
}
