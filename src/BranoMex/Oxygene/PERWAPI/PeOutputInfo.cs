namespace BranoMex.Oxygene.PERWAPI
{
    /// <summary>Information about a PE file being written</summary>
    public interface PeOutputInfo
    {
        /// <summary>Gets the GUID that identifies the PE file</summary>
        System.Guid Guid();
    }
}
